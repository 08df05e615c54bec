/*
 * Drives card purchases on a serial terminal through one shared instance. Init creates the channel
 * and checks that the port can be opened. Purchase builds a TLV request from the given fields and
 * sends it. The reply is opened, read, parsed and closed in a single exchange and mapped onto a
 * ResponseBean. Every failure stage returns its own ErrorCodes value, never an exception, so
 * callers check Success and ErrorCode.
 */
using Commander.Bean;
using Commander.Channel;
using Commander.Enumes;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO.Ports;
using System.Runtime.InteropServices;
using AltaDex;
using AltaDex.Classes;
using AltaDex.Enums;
using AltaDex.Utility;

namespace Commander
{
    [ComVisible(false)]
    public class POSManager
    {
        private static object objectLock = new object();
        private static POSManager _instance = null;
        /// <summary>
        /// Stays null until an Init overload runs. A Purchase before that makes Open catch the null
        /// reference, so the caller gets ConnectionError.
        /// </summary>
        public SerialPortChannel channel { get; set; }

        /// <summary>
        /// The lock makes sure concurrent first callers all receive the same instance.
        /// </summary>
        public static POSManager Instance
        {
            get
            {
                lock (objectLock)
                {
                    if (_instance == null)
                    {
                        _instance = new POSManager();
                        return _instance;
                    }
                    else
                        return _instance;
                }
            }
        }

        /// <summary>
        /// Checks each stage in order and stops at the first failure: open gives ConnectionError,
        /// send gives SendDataError, an empty reply gives ResponseIsNull, and a failed parse gives
        /// ResponseCanNotBeParsed. The port closes only when it was opened here.
        /// </summary>
        private ResponseBean SendCommandAndGetResponse(byte[] command)
        {
            ResponseBean responseToReturn = null;

            if (Open())
            {
                if (this.channel.SendCommand(command) == 0)
                {
                    byte[] response = this.channel.GetResponse();
                    if (response.Length != 0)
                    {
                        responseToReturn = ParseResponse(response);
                        if (responseToReturn == null)
                        {
                            responseToReturn = new ResponseBean();
                            responseToReturn.Success = false;
                            responseToReturn.ErrorCode = (int)ErrorCodes.ResponseCanNotBeParsed; // Response Can Not be Parsed
                        }
                    }
                    else
                    {
                        responseToReturn = new ResponseBean();
                        responseToReturn.Success = false;
                        responseToReturn.ErrorCode = (int)ErrorCodes.ResponseIsNull; // Response is null
                    }
                }
                else
                {
                    responseToReturn = new ResponseBean();
                    responseToReturn.Success = false;
                    responseToReturn.ErrorCode = (int)ErrorCodes.SendDataError; // Send Data Error
                }

                // Closing after every exchange lets each call reopen the port from a clean state.
                Close();
            }
            else
            {
                responseToReturn = new ResponseBean();
                responseToReturn.Success = false;
                responseToReturn.ErrorCode = (int)ErrorCodes.ConnectionError; // No Connection
            }
            return responseToReturn;
        }

        /// <summary>
        /// Reads only the first TLV of each known tag and copies it into TransactionInfo. Tags that
        /// are missing leave their property null.
        /// </summary>
        private ResponseBean ParseResponse(byte[] ResponseData)
        {
            ResponseBean responseToReturn = new ResponseBean();
            TLVManager tlvManager = new TLVManager();
            tlvManager.Parse(ResponseData);
            #region Fill responsedata

            // TransactionInfo exists only when at least one tag parsed. With no tags the result
            // has Success false and ErrorCode 0.
            if (tlvManager.Tags.Count > 0)
            {
                responseToReturn.TransactionInfo = new Transaction();
            }
            List<TLV> tags = tlvManager.GetTLVs(TagUtility.InvoiceNumber);
            if (tags.Count > 0)
            {
                responseToReturn.TransactionInfo.RRN = tags[0].GetASCII();
            }

            tags = tlvManager.GetTLVs(TagUtility.Amount);
            if (tags.Count > 0)
            {
                responseToReturn.TransactionInfo.Amount = tags[0].GetASCII();
            }

            tags = tlvManager.GetTLVs(TagUtility.TerminalCode);
            if (tags.Count > 0)
            {
                responseToReturn.TransactionInfo.TerminalCode = tags[0].GetASCII();
            }
            tags = tlvManager.GetTLVs(TagUtility.CustomerAccount);
            if (tags.Count > 0)
            {
                responseToReturn.TransactionInfo.AccountNumber = tags[0].GetASCII();
            }

            tags = tlvManager.GetTLVs(TagUtility.TransactionSerial);
            if (tags.Count > 0)
            {
                responseToReturn.TransactionInfo.TransactionSerial = tags[0].GetASCII();
            }

            tags = tlvManager.GetTLVs(TagUtility.BatchNumber);
            if (tags.Count > 0)
            {
                responseToReturn.TransactionInfo.BatchNumber = tags[0].GetASCII();
            }

            // Success means only that a response-code tag was present. Its value is not checked,
            // so a declined reply still reports Success true.
            tags = tlvManager.GetTLVs(TagUtility.ResponseCode);
            if (tags.Count > 0)
            {
                // The first two value bytes become uppercase hex text, so bytes 0x00 and 0x0A give
                // ActionCode "00" and ReasonCode "0A".
                responseToReturn.TransactionInfo.ActionCode = string.Format("{0:X2}", tags[0].V.Data[0]);
                responseToReturn.TransactionInfo.ReasonCode = string.Format("{0:X2}", tags[0].V.Data[1]);
                responseToReturn.Success = true;
            }

            tags = tlvManager.GetTLVs(TagUtility.PAN);
            if (tags.Count > 0)
            {
                responseToReturn.TransactionInfo.PAN = tags[0].GetASCII();
            }

            tags = tlvManager.GetTLVs(TagUtility.FullName);
            if (tags.Count > 0)
            {
                responseToReturn.TransactionInfo.FullName = tags[0].GetASCII();
            }

            tags = tlvManager.GetTLVs(TagUtility.TransactionType);
            if (tags.Count > 0)
            {
                responseToReturn.TransactionInfo.TransactionType = tags[0].GetASCII();
            }

            tags = tlvManager.GetTLVs(TagUtility.AdditionalData);
            if (tags.Count > 0)
            {
                responseToReturn.TransactionInfo.AdditionalData = tags[0].GetASCII();
            }

            tags = tlvManager.GetTLVs(TagUtility.OriginalAmount);
            if (tags.Count > 0)
            {
                responseToReturn.TransactionInfo.OriginalAmount = tags[0].GetASCII();
            }
            tags = tlvManager.GetTLVs(TagUtility.TransactionDateTime);
            if (tags.Count > 0)
            {
                responseToReturn.TransactionInfo.TransactionDateTime = tags[0].GetASCII();
            }
            #endregion
            return responseToReturn;
        }

        private bool Open()
        {
            try
            {
                // Opening is skipped when the channel already reports itself open, so repeated
                // calls don't throw.
                if (!this.channel.IsOpen)
                {
                    channel.Open();
                }
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        private bool Close()
        {
            try
            {
                if (this.channel.IsOpen)
                {
                    channel.Close();
                }
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Each call replaces the channel, so the last Init decides the port. The open-then-close
        /// is only a probe, and its result is the return value.
        /// </summary>
        public bool Init(string portName, string baudRate,int timeOut)
        {
            channel = new SerialPortChannel();
            channel.Init(new string[] { portName, baudRate,timeOut.ToString() });
            bool result = Open();
            Close();
            return result;
        }

        public bool Init()
        {
            // Reads from the config file beside this assembly, not the host's. A missing key makes
            // the Value lookup throw instead of returning false.
            System.Configuration.Configuration rootWebConfig = ConfigurationManager.OpenExeConfiguration(this.GetType().Assembly.Location);
            channel = new SerialPortChannel();
            channel.Init(new string[] { rootWebConfig.AppSettings.Settings["SerialPort_Com"].Value,
                                    rootWebConfig.AppSettings.Settings["SerialPort_BaudRate"].Value,
                                    rootWebConfig.AppSettings.Settings["SerialPort_Timeout"].Value });
            bool result = Open();
            Close();
            return result;
        }

        /// <summary>
        /// Only the values given go into the request. A null or empty amount or additional data,
        /// and a null code page or print type, are left out of the TLV entirely.
        /// </summary>
        public ResponseBean Purchase(string amount, string additionalData, CodePages? codePage, PrintTypes? printType)
        {
            TLVManager TLVMan = new TLVManager();
            if (!String.IsNullOrEmpty(amount))
                TLVMan.ADD(TagUtility.Amount, amount);
            if (!String.IsNullOrEmpty(additionalData))
                TLVMan.ADDAdditionalData(additionalData);
            if (codePage.HasValue)
                TLVMan.ADD(TagUtility.DataCodePage, (byte)codePage);
            if (printType.HasValue)
                TLVMan.ADD(TagUtility.PrintType, (byte)printType);

            var result = SendCommandAndGetResponse(TLVMan.Serialize());
            return result;
        }
    }
}
