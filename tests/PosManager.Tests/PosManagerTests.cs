using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PosManager;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PosManager.Tests
{
    public class PosManagerTests
    {
        const string Terminal = "127.0.0.1", NoTerminal = "192.0.2.1";
        /// <summary>
        /// Every decline test sends this amount, and each bank must refuse it with its own code and
        /// text.
        /// </summary>
        const decimal OverBalance = 2000000000;
        /// <summary>
        /// One serial terminal serves the whole class. Setup gives its port name to the Sepah setup
        /// only when the terminal address is requested, and a port that does not exist otherwise.
        /// </summary>
        static readonly SerialTerminal SepahTerminal = new SerialTerminal();
        readonly BlockingCollection<Tuple<PosType, Response>> answers = new BlockingCollection<Tuple<PosType, Response>>();

        PosManager Setup(PosType bank, string ip)
        {
            var manager = new PosManager();
            // Each response is queued together with the PosType it came under, so Buy can take it
            // from the thread that raised it.
            manager.ResponseEvent += (type, response) => answers.Add(Tuple.Create(type, response));
            IPAddress address = IPAddress.Parse(ip);
            switch (bank)
            {
                case PosType.BankMellat: manager.SetupBankMellatPos(address, 1024, 60000); break;
                case PosType.BankMelli: manager.SetupBankMelliPos(address, 1024, 60000); break;
                case PosType.BankAyandeh: manager.SetupBankAyandehPos(address, 1024, 60); break;
                case PosType.BankSaman: manager.SetupBankSamanPos(address, 1197, 60); break;
                case PosType.BankShahr: manager.SetupBankShahrPos(address, 60); break;
                case PosType.BankSepah: manager.SetupBankSepahPos(ip == Terminal ? SepahTerminal.PortName : "/dev/no-such-terminal", "115200", 5); break;
                case PosType.BankParsian: manager.SetupBankParsianPos(8888, ip); break;
                case PosType.BankEghtesadNovin: manager.SetupBankEghtesadNovinPos(8888, ip); break;
                case PosType.BankPasargad: manager.SetupBankPasargadPos(8888, ip); break;
                case PosType.BankSaderat: manager.SetupBankSaderatPos(8888, ip); break;
                case PosType.BankKeshavarzi: manager.SetupBankKeshavarziPos(17000, ip); break;
            }
            return manager;
        }

        Tuple<PosType, Response> Buy(PosType bank, string ip, decimal amount, PosManager manager = null)
        {
            // PurchaseAsync must accept the request; the answer arrives later through
            // ResponseEvent.
            Assert.True((manager ?? Setup(bank, ip)).PurchaseAsync(bank, amount));
            Tuple<PosType, Response> answer;
            // TryTake waits up to 10000 ms and fails the test with "no response" if nothing
            // arrives.
            Assert.True(answers.TryTake(out answer, 10000), "no response");
            return answer;
        }

        [Fact]
        public void PurchaseThroughFacadeComesBackMapped()
        {
            var answer = Buy(PosType.BankMellat, Terminal, 15000);

            Assert.Equal(PosType.BankMellat, answer.Item1);
            Assert.True(answer.Item2.Success);
            Assert.Equal(15000, answer.Item2.Amount);
            // The card number is compared in its masked form.
            Assert.Equal("610433************", answer.Item2.CardNumber);
            Assert.Equal("41277", answer.Item2.TerminalNumber);
        }

        [Theory]
        [InlineData(PosType.BankMelli)]
        [InlineData(PosType.BankSaman)]
        [InlineData(PosType.BankAyandeh)]
        [InlineData(PosType.BankShahr)]
        [InlineData(PosType.BankSepah)]
        [InlineData(PosType.BankParsian)]
        [InlineData(PosType.BankEghtesadNovin)]
        [InlineData(PosType.BankPasargad)]
        [InlineData(PosType.BankSaderat)]
        [InlineData(PosType.BankKeshavarzi)]
        public void EveryBankAnswersUnderItsOwnType(PosType bank)
        {
            var answer = Buy(bank, Terminal, 25000);

            Assert.Equal(bank, answer.Item1);
            // ErrorDescription is used as the failure message, so a failing bank shows its own
            // text.
            Assert.True(answer.Item2.Success, answer.Item2.ErrorDescription);
            Assert.Equal(25000, answer.Item2.Amount);
        }

        [Theory]
        [InlineData(PosType.BankMellat, 109, "تراکنش ناموفق: موجودی کافی نیست، سرور پایین است یا غیره")]
        [InlineData(PosType.BankMelli, 0, "موجودی کافی نیست")]
        [InlineData(PosType.BankSaman, 51, "موجودی کافی نیست")]
        [InlineData(PosType.BankAyandeh, 51, "Insufficient funds")]
        [InlineData(PosType.BankShahr, 0, "کمبود وجه")]
        [InlineData(PosType.BankSepah, 0, "مشکلی در پرداخت با دستگاه به وجود آمده است")]
        [InlineData(PosType.BankParsian, 51, "موجودی کافی نیست")]
        [InlineData(PosType.BankEghtesadNovin, 51, "موجودی کافی نیست")]
        [InlineData(PosType.BankPasargad, 51, "موجودی کافی نیست")]
        [InlineData(PosType.BankSaderat, 51, "موجودی کافی نیست")]
        [InlineData(PosType.BankKeshavarzi, 51, "موجودی کافی نیست")]
        public void DeclinedPurchaseGivesTheBanksErrorText(PosType bank, int errorCode, string text)
        {
            // The error codes differ by bank: for example 109 for Mellat, 0 for Melli, Shahr and
            // Sepah, and 51 for most of the others.
            Response response = Buy(bank, Terminal, OverBalance).Item2;

            Assert.False(response.Success);
            Assert.Equal(errorCode, response.ErrorCode);
            Assert.Equal(text, response.ErrorDescription);
        }

        [Theory]
        [InlineData(PosType.BankMellat, 111, "تراکنش ناموفق: خطای ارتباط")]
        [InlineData(PosType.BankMelli, 0, "Connection to PcPos failed")]
        [InlineData(PosType.BankSaman, -1, "ارتباط با پایانه برقرار نشد")]
        [InlineData(PosType.BankShahr, 0, "ارتباط با کارت خوان برقرار نشد ، لطفا تنظیمات و ارتباط را چک کنید")]
        [InlineData(PosType.BankSepah, 0, "ارتباط با کارت خوان برقرار نشد ، لطفا تنظیمات و ارتباط را چک کنید")]
        [InlineData(PosType.BankPasargad, 133, "ارتباط کارتخوان قطع شده است")]
        [InlineData(PosType.BankKeshavarzi, -1, "ارتباط با دستگاه برقرار نشد")]
        public void UnreachableTerminalGivesAFailedResponse(PosType bank, int errorCode, string text)
        {
            // Ayandeh, Parsian, EghtesadNovin and Saderat are not in this list; Parsian and
            // EghtesadNovin are covered by the socket-error test below.
            Response response = Buy(bank, NoTerminal, 1000).Item2;

            Assert.False(response.Success);
            Assert.Equal(errorCode, response.ErrorCode);
            Assert.Equal(text, response.ErrorDescription);
        }

        [Theory]
        [InlineData(PosType.BankParsian)]
        [InlineData(PosType.BankEghtesadNovin)]
        public void UnreachableIntekTerminalAnswersWithTheError(PosType bank)
        {
            Response response = Buy(bank, NoTerminal, 1000).Item2;

            Assert.False(response.Success);
            // The expected text is built from a SocketException, so it matches the runtime's own
            // message for HostUnreachable.
            Assert.Equal(new SocketException((int)SocketError.HostUnreachable).Message, response.ErrorDescription);
        }

        [Fact]
        public void MelliAnswersWithTheErrorWhenTheSaleCannotStart()
        {
            var manager = new PosManager();
            manager.ResponseEvent += (type, response) => answers.Add(Tuple.Create(type, response));
            // With a null address, setup still succeeds but the sale cannot start. The failure
            // must then come back as a response through ResponseEvent.
            manager.SetupBankMelliPos(null, 1024, 60000);

            // The manager is passed in so Buy does not set up a second one with the fixed terminal
            // address.
            var answer = Buy(PosType.BankMelli, null, 1000, manager);

            Assert.Equal(PosType.BankMelli, answer.Item1);
            Assert.False(answer.Item2.Success);
            Assert.NotEmpty(answer.Item2.ErrorDescription);
        }

        [Fact]
        public void ParsianCancelsOnlyOverLan()
        {
            var manager = new PosManager();
            // Set up with a serial port name instead of an address, so CancelAvailable is false.
            manager.SetupBankParsianPos("COM3");
            Assert.False(manager.CancelAvailable);
        }

        [Fact]
        public void BanksWithoutAdapterOrSetupAreRefused()
        {
            var manager = new PosManager();

            // The IranKish and Sepehr setups throw NotSupportedException. With no bank set up,
            // both purchase and cancel return false.
            Assert.Throws<NotSupportedException>(() => manager.SetupIranKishPos("1", "2", "3", "COM1", 60));
            Assert.Throws<NotSupportedException>(() => manager.SetupSepehrPos("COM1"));
            Assert.False(manager.PurchaseAsync(PosType.BankMellat, 1000));
            Assert.False(manager.CancelPurchase());
        }

        [Fact]
        public void EghtesadNovinAnswersEachPurchaseOnce()
        {
            var manager = Setup(PosType.BankEghtesadNovin, Terminal);

            // Two purchases on one manager each take exactly one answer. The pause gives any
            // duplicate answer time to arrive, and the queue must then be empty.
            Buy(PosType.BankEghtesadNovin, Terminal, 1000, manager);
            Response second = Buy(PosType.BankEghtesadNovin, Terminal, 2000, manager).Item2;
            Thread.Sleep(300);

            Assert.Equal(PosType.BankEghtesadNovin, second.PosType);
            Assert.Empty(answers);
        }
    }
}
