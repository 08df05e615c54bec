/*
 * Sends a purchase request to a card terminal on a serial port and reads its framed reply on a
 * background thread. Purchase builds a nested BTLV message, prefixes it with a four-digit length,
 * writes it and signals the reader through a shared lock and a per-instance flag. The reader
 * thread is started when Purchase first opens the port. It waits for that signal, reads a
 * four-byte ASCII length and then that many bytes, and reopens the port afterwards.
 */
using System;
using System.Reflection;
using System.Text;
using System.IO.Ports;
using System.Threading;
using Forooshgah.Log.Logger;
using Forooshgah.Common;

namespace Forooshgah.Device.KartKhan
{
    public class BankParsian
    {
        private readonly SerialPort _com;
        /// <summary>
        /// Static, so every instance shares one lock. A PulseAll also wakes the readers of other
        /// instances, but each re-checks its own _requestSent and waits again.
        /// </summary>
        private static readonly object s_kk = new object();
        private bool _requestSent;

        public BankParsian(string portName)
        {
            // 19200 baud, no parity, 8 data bits and one stop bit; the port is not opened here.
            _com = new SerialPort(portName, 19200, Parity.None, 8, StopBits.One);
        }

        public bool Purchase(int amount)
        {
            var sh = new BTLV();
            sh.AddEntry("PR", "000000");
            sh.AddEntry("AM", amount.ToString());
            sh.AddEntry("CU", "364");//__ در این بخش مبلغ به ریال داده می شه
            sh.AddEntry("R1", "");
            sh.AddEntry("R2", "");
            sh.AddEntry("T1", "");
            sh.AddEntry("T2", "");
            sh.AddEntry("SV", "");
            sh.AddEntry("SG", "");
            sh.AddEntry("AD", "");
            sh.AddEntry("PD", "1");
            var shtr = sh.ToString();

            // The inner message's text becomes the single RQ entry of the outer message.
            sh = new BTLV();
            sh.AddEntry("RQ", shtr);
            // The prefix is the outer text's character count padded to four digits, so 87
            // characters give 0087. Code page 1256 is single-byte, so the count matches the bytes
            // sent.
            var frame = Encoding.GetEncoding(1256).GetBytes(sh.ToString().Length.ToString().PadLeft(4, '0') + sh.ToString());

            try
            {
                if (_com != null && !_com.IsOpen)
                {
                    _com.Open();
                    // The reader thread is started only when this call opens the port. It runs in
                    // the background, so it does not keep the process alive.
                    var th = new Thread(checkRcv) { IsBackground = true };
                    th.Start();
                }
                _com.RtsEnable = false;
                _com.DtrEnable = false;
            }
            catch (Exception ex)
            {
                LogManager.Instance.LogError(new LogData(
                    LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_BankParsian),
                    MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
                return false;
            }

            try
            {
                frame = Encoding.GetEncoding(1256).GetBytes(sh.ToString().Length.ToString().PadLeft(4, '0') + sh.ToString());
                // Stale bytes are cleared so the reader does not take leftover data as the next
                // length prefix.
                _com.DiscardInBuffer();
                _com.DiscardOutBuffer();
                // A Read that gets no data for two minutes throws; the reader logs this and then
                // waits for the next request.
                _com.ReadTimeout = 120000;
                _com.Write(frame, 0, frame.Length);
                // The pulse comes only after Write, so the reader starts reading once the request
                // is on the wire. A flag records the request, so a reader not yet waiting still sees it.
                lock (s_kk)
                {
                    _requestSent = true;
                    Monitor.PulseAll(s_kk);
                }
            }
            catch (Exception ex)
            {
                LogManager.Instance.LogError(new LogData(
                    LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_BankParsian),
                    MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
                return false;
            }
            return false;
        }

        private void checkRcv()
        {
            while (true)
            {
                lock (s_kk)
                {
                    while (!_requestSent)
                        Monitor.Wait(s_kk);
                    _requestSent = false;
                }
                var count = new byte[4];
                var rcvData = new byte[500];
                try
                {
                    //دریافت تعداد بایت دریافتی 
                    _com.ReceivedBytesThreshold = 4;
                    var toplen = 0;
                    do
                    {
                        // Read may return fewer bytes than asked, so the loop keeps filling from
                        // toplen until all four arrive.
                        var rcv = _com.Read(count, toplen, 4 - toplen);
                        toplen += rcv;
                    } while (toplen != 4);

                    // The prefix is decimal ASCII, so 0123 means 123 bytes follow. A non-numeric
                    // prefix throws and is logged.
                    var BytesCount = Int32.Parse(Encoding.ASCII.GetString(count));
                    
                    // دریافت اطلاعات  
                    _com.ReceivedBytesThreshold = BytesCount;
                    rcvData = new byte[BytesCount];
                    toplen = 0;
                    do
                    {
                        var rcv = _com.Read(rcvData, toplen, BytesCount - toplen);
                        toplen += rcv;
                    } while (toplen != BytesCount);

                    _com.Close();
                    _com.Open();
                }
                catch (Exception ex)
                {
                    LogManager.Instance.LogError(new LogData(
                        LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_BankParsian),
                        MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
                }
            }
        }
    }
}
