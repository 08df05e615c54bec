/*
 * Sends text to a serial line display of up to four lines, each 20 characters wide. The
 * constructor builds the SerialPort from the given settings, then rejects a port name the system
 * does not report. Each public call opens the port on demand and closes it when done, and the
 * multi-line overload closes it only once, after its last line. A write moves to the target line
 * through ChangeLine, then sends the text padded to 20 characters. Only the Epson mode has byte
 * sequences here, and every other mode throws.
 */
namespace CustomerDisplay
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.IO.Ports;

    public class LinearDisplay
    {
        public enum CommandMode
        {
            LD220,

            Epson,

            UTC_Standard,

            UTC_Enhance,

            AEDEX,

            ADM788,

            DSP800,

            CD5220,

            EMAX,

            LogicControl
        }

        private readonly SerialPort _serialPort;

        public LinearDisplay(
            string port,
            CommandMode commandMode,
            int boudRate,
            Parity parity,
            StopBits stopBits,
            int dataBits,
            Handshake handshake)
        {
            this.Port = port;
            this.CmdMode = commandMode;
            this.BoudRate = boudRate;
            this.Parity = parity;
            this.StopBits = stopBits;
            this.DataBits = dataBits;
            this.Handshake = handshake;
            this._serialPort = new SerialPort(port)
                                   {
                                       BaudRate = this.BoudRate,
                                       Parity = this.Parity,
                                       StopBits = this.StopBits,
                                       DataBits = this.DataBits,
                                       Handshake = this.Handshake
                                   };
            // The match is exact and case-sensitive against the names the system reports, and the
            // SerialPort object already exists when this throws.
            if (SerialPort.GetPortNames().Contains(port) == false)
            {
                throw new Exception(port + " is not exist");
            }
        }

        private CommandMode CmdMode { get; }

        private string Port { get; }

        public int BoudRate { get; }

        public Parity Parity { get; }

        public StopBits StopBits { get; }

        public int DataBits { get; }

        public Handshake Handshake { get; }

        public void WriteLine(string[] textArray)
        {
            // Lines are numbered from 1 in array order, so a fifth entry fails in ChangeLine after
            // the first four have been sent.
            var i = 1;
            foreach (var text in textArray)
            {
                this.WriteRapidly(i++, text);
            }

            this._serialPort.Close();
        }

        public void WriteLine(int lineIndex, string text)
        {
            this.WriteRapidly(lineIndex, text);
            this._serialPort.Close();
        }

        private void WriteRapidly(int lineIndex, string text)
        {
            // Null becomes blank. Text over 20 characters throws before the port is opened, and
            // shorter text is padded, so "Total" is sent as itself plus 15 spaces.
            text = text ?? string.Empty;
            if (text.Length > 20)
            {
                throw new Exception("Text can not be more than 20 characters");
            }

            if (this._serialPort.IsOpen == false)
            {
                this._serialPort.Open();
            }

            this.ChangeLine(lineIndex);
            this._serialPort.Write(text.PadRight(20));
        }

        public void ClearScreen()
        {
            if (this._serialPort.IsOpen == false)
            {
                this._serialPort.Open();
            }

            // Only the Epson mode has a clear sequence, and the port has already been opened when
            // another mode throws.
            if (this.CmdMode == CommandMode.Epson)
            {
                var cmd = new byte[] { 27, 64 };
                this._serialPort.Write(cmd, 0, cmd.Length);
            }
            else
            {
                throw new Exception("This Command mode is not supported yet");
            }

            this._serialPort.Close();
        }

        private void ChangeLine(int lineIndex)
        {
            // Only an upper bound is checked, so zero or a negative index passes.
            if (lineIndex > 4)
            {
                throw new Exception("Line index can not be more than 4");
            }

            if (this.CmdMode == CommandMode.Epson)
            {
                var list = new List<byte> { 11, 13 };
                for (var i = 2; i <= lineIndex; i++)
                {
                    list.Add(10);
                }

                this._serialPort.Write(list.ToArray(), 0, list.Count);
            }
            else
            {
                throw new Exception("This Command mode is not supported yet");
            }
        }
    }
}
