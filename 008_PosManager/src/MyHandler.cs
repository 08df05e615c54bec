/*
 * Implements ITransactionDoneHandler by printing each result and finish message to the console. It
 * keeps the last finish message in errorMessage and sets hasError to true.
 */
using System;

using PosInterface;
namespace PosManager
{
	public class MyHandler : ITransactionDoneHandler
	{
		public String errorMessage;
		public bool hasError;
		public MyHandler()
		{
			errorMessage = "";
			hasError = false;
		}
		public void OnTransactionDone(TransactionResult result)
		{
			Console.WriteLine(result.ToString());
		}

		public void OnFinish(String message)
		{
			hasError = true;
			errorMessage = message;
			Console.WriteLine(message);
		}
	}
}
