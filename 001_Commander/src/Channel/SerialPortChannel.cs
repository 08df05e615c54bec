/*
 * Wraps a serial port for one request and reply with the terminal at 8 data bits, no parity and
 * one stop bit. Init sets the port name, baud rate and timeouts, and must run before Open. Each
 * exchange clears both buffers before writing the command. It then scans incoming bytes for the
 * three-byte receive header and returns the header plus whatever bytes have arrived after it. Send
 * and read failures come back as -1 or an empty array instead of exceptions.
 */
using System;
using System.Runtime.InteropServices;
using System.IO.Ports;
using AltaDex.Utility;
using System.Threading;

namespace Commander.Channel
{
    [ComVisible(false)]
    public class SerialPortChannel
    {
        private SerialPort serialPort;
        private bool isOpen = false;

        public int TimeOut { get; set; }

        public string Port { get; set; }

        public int BaudRate { get; set; }

        public SerialPortChannel()
        {
            serialPort = new SerialPort();
            this.serialPort.Parity = Parity.None;
            this.serialPort.StopBits = StopBits.One;
            this.serialPort.DataBits = 8;
            this.serialPort.ReadBufferSize = 10240;
            // Default used only until Init replaces it with the configured timeout.
            this.serialPort.WriteTimeout = 60000;
        }

        public void Init(string[] para)
        {
            Port = para[0];
            BaudRate = int.Parse(para[1]);
            // The timeout comes in seconds and is stored in milliseconds, so "30" becomes 30000
            // and applies to both reads and writes.
            TimeOut = int.Parse(para[2])*1000;
            this.serialPort.BaudRate = this.BaudRate;
            this.serialPort.ReadTimeout = TimeOut;
            this.serialPort.WriteTimeout = TimeOut;
            this.serialPort.PortName = this.Port;
        }

        public bool Open()
        {
            this.serialPort.Open();
            // Set only after the port really opened, because a throwing Open leaves the flag
            // false.
            this.IsOpen = true;

            return this.IsOpen;
        }

        public bool Close()
        {
            this.serialPort.Close();
            this.IsOpen = false;

            return this.IsOpen;
        }

        public int SendCommand(byte[] command)
        {
            try
            {
                // Clearing both buffers stops stale bytes from an earlier exchange being read as
                // this reply.
                this.serialPort.DiscardOutBuffer();
                this.serialPort.DiscardInBuffer();

                this.serialPort.Write(command, 0, command.Length);

            }
            catch (Exception ex)
            {
                return -1;
            }
            return 0;
        }

        public byte[] GetResponse()
        {
            try
            {
                // Each failed header byte is consumed and the match restarts at byte one. A read
                // timeout throws, which ends the loop through the catch.
                while (true)
                {
                    if (serialPort.ReadByte() == TLVUtility.DataHeader_Receive[0])
                        if (serialPort.ReadByte() == TLVUtility.DataHeader_Receive[1])
                            if (serialPort.ReadByte() == TLVUtility.DataHeader_Receive[2])
                            {
                                // Waits for the rest of the frame to arrive, because the length is
                                // taken from BytesToRead rather than from the frame.
                                Thread.Sleep(1000);

                                // Leaves room to copy the consumed header back in front of the
                                // body.
                                byte[] response = new byte[this.serialPort.BytesToRead + TLVUtility.DataHeader_Receive.Length];
                                this.serialPort.Read(response, TLVUtility.DataHeader_Receive.Length, response.Length - TLVUtility.DataHeader_Receive.Length);

                                Array.Copy(TLVUtility.DataHeader_Receive,response, TLVUtility.DataHeader_Receive.Length);
                                return response;
                            }
                }
            }
            catch (Exception ex)
            {
                // An empty array tells the caller there was no reply.
                return new byte[0];
            }
        }

        public void DiscardOutBuffer()
        {
            this.serialPort.DiscardOutBuffer();
        }

        public void DiscardInBuffer()
        {
            this.serialPort.DiscardInBuffer();
        }

        public bool IsOpen
        {
            get { return isOpen; }
            set { isOpen = value; }
        }
    }
}
