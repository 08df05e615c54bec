/*
 * Runs end-to-end purchases through POSManager and ActiveX against a simulated serial terminal.
 * Each test opens a SerialTerminal, passes its port to Init, makes a purchase and checks the
 * ResponseBean or the JSON. Several tests share POSManager.Instance, and one test writes the
 * assembly's config file, so the assembly attribute turns off parallel test runs.
 */
using System.IO;
using AltaDex.Enums;
using Commander;
using Commander.Bean;
using Commander.Enumes;
using Commander.Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Commander.Tests
{
    public class POSManagerTests
    {
        [Fact]
        public void PurchaseOnSerialTerminalFillsTransaction()
        {
            using (var terminal = new SerialTerminal())
            {
                Assert.True(POSManager.Instance.Init(terminal.PortName, "115200", 5));

                ResponseBean response = POSManager.Instance.Purchase("15000", null, CodePages.Ansi256, PrintTypes.Both);

                Assert.True(response.Success);
                Assert.Equal(0, response.ErrorCode);
                Assert.Equal("15000", response.TransactionInfo.Amount);
                Assert.Equal("00", response.TransactionInfo.ReasonCode);
                Assert.Equal("70001234", response.TransactionInfo.TerminalCode);
                Assert.Equal("603799******4321", response.TransactionInfo.PAN);
                Assert.NotEmpty(response.TransactionInfo.RRN);
            }
        }

        [Fact]
        public void InitTakesSerialPortFromConfig()
        {
            using (var terminal = new SerialTerminal())
            {
                // The parameterless Init reads SerialPort_Com, SerialPort_BaudRate and
                // SerialPort_Timeout from appSettings in the file next to the assembly. The file
                // is therefore written before the manager is created.
                File.WriteAllText(typeof(POSManager).Assembly.Location + ".config",
                    "<configuration><appSettings><add key=\"SerialPort_Com\" value=\"" + terminal.PortName + "\" />" +
                    "<add key=\"SerialPort_BaudRate\" value=\"9600\" /><add key=\"SerialPort_Timeout\" value=\"3\" /></appSettings></configuration>");
                var manager = new POSManager();

                Assert.True(manager.Init());
                Assert.Equal(terminal.PortName, manager.channel.Port);
                // The configured timeout of 3 is stored as 3000, so it is given in seconds and
                // kept in milliseconds.
                Assert.Equal(3000, manager.channel.TimeOut);
            }
        }

        [Fact]
        public void ActiveXReturnsPurchaseAsJson()
        {
            using (var terminal = new SerialTerminal())
            {
                var activeX = new ActiveX();
                Assert.True(activeX.Init(terminal.PortName, "115200", 5));

                // Purchase returns the response as JSON, and the second argument appears in it as
                // AdditionalData.
                string json = activeX.Purchase("2500", "invoice 12");

                Assert.Contains("\"Success\":true", json);
                Assert.Contains("\"Amount\":\"2500\"", json);
                Assert.Contains("\"AdditionalData\":\"invoice 12\"", json);
            }
        }

        [Fact]
        public void DeclinedPurchaseCarriesReasonCode()
        {
            using (var terminal = new SerialTerminal())
            {
                POSManager.Instance.Init(terminal.PortName, "115200", 5);

                // The simulated terminal declines this amount: the reply carries reason code 51
                // and no RRN.
                ResponseBean response = POSManager.Instance.Purchase("2000000000", "", null, null);

                Assert.Equal("51", response.TransactionInfo.ReasonCode);
                Assert.Null(response.TransactionInfo.RRN);
            }
        }

        [Fact]
        public void MissingPortGivesConnectionError()
        {
            // Init fails on a port that doesn't exist. A purchase attempted anyway returns
            // ConnectionError instead of throwing.
            Assert.False(POSManager.Instance.Init("/dev/no-such-terminal", "115200", 1));

            ResponseBean response = POSManager.Instance.Purchase("1000", "", null, null);

            Assert.False(response.Success);
            Assert.Equal((int)ErrorCodes.ConnectionError, response.ErrorCode);
        }

        [Fact]
        public void SilentTerminalGivesResponseIsNull()
        {
            // Silent makes the terminal never answer. The one-second timeout keeps the wait short,
            // and the purchase ends with ResponseIsNull.
            using (var terminal = new SerialTerminal { Silent = true })
            {
                POSManager.Instance.Init(terminal.PortName, "115200", 1);

                ResponseBean response = POSManager.Instance.Purchase("1000", "", null, null);

                Assert.False(response.Success);
                Assert.Equal((int)ErrorCodes.ResponseIsNull, response.ErrorCode);
            }
        }
    }
}
