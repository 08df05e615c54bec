using System;
using SaleTaxUtility;

// Usage: SaleTaxExample.exe <tax memory id> <Persian date yyyyMMdd> <invoice serial> <public key: Base64 of DER SubjectPublicKeyInfo>
internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length != 4)
        {
            Console.Error.WriteLine("usage: SaleTaxExample.exe <tax memory id> <Persian date yyyyMMdd> <invoice serial> <public key base64 DER>");
            return 1;
        }

        var taxNo = new SaleTaxMain().GetInvoiceTaxNo(args[0], args[1], long.Parse(args[2]));
        Console.WriteLine("Tax number: " + taxNo);
        Console.WriteLine("RSA code:   " + new RsaUtility().TaxAntiForgeryCode(taxNo, args[3], "", false));
        return 0;
    }
}
