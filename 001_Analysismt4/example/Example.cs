/*
 * Calls the MT4 library's exported functions from the command line. The first argument picks the
 * call, and the argument count must match it exactly. The other arguments are passed straight
 * through, with the numeric ones read by int.Parse, which throws on text that is not a number. A
 * matched command returns 0; any other input prints the usage text and returns 1.
 */
using System;
using Mt4 = Analysis.mt4.Program;

/// <summary>
/// Does the MetaTrader terminal's part: calls the library's exported functions as an MT4 script
/// would, with the values given on the command line, and prints what they return.
/// </summary>
public static class Example
{
    public static int Main(string[] args)
    {
        // With no arguments the empty string matches no case, so the usage text is printed.
        switch (args.Length > 0 ? args[0] : "")
        {
            // The when clause sends a wrong count to the usage text; for example "send EURUSD 60"
            // has 3 arguments, not 4.
            case "send" when args.Length == 4:
                Mt4.SendAnalysis(args[1], int.Parse(args[2]), args[3]);
                return 0;
            case "auto" when args.Length == 6:
                Mt4.AutoSendAnalysis(args[1], args[2], int.Parse(args[3]), args[4], int.Parse(args[5]));
                return 0;
            case "download" when args.Length == 5:
                Mt4.DownloadTemplate(int.Parse(args[1]), args[2], args[3], args[4]);
                int count = Mt4.GetCountAnalysis();
                Console.WriteLine("GetCountAnalysis: " + count);
                // Each stored analysis is listed by index, from 0 to count - 1.
                for (int i = 0; i < count; i++)
                    Console.WriteLine("{0}: {1} {2}", i, Mt4.GetSymbol2(i), Mt4.GetPeriod2(i));
                // GetSymbol and GetPeriod are only called when at least one analysis was counted.
                if (count > 0)
                    Console.WriteLine("GetSymbol/GetPeriod: {0} {1}", Mt4.GetSymbol(), Mt4.GetPeriod());
                return 0;
            case "license" when args.Length == 3:
                Console.WriteLine("GetLicense: \"" + Mt4.GetLicense(args[1], int.Parse(args[2])) + "\"");
                return 0;
        }
        Console.WriteLine("usage: example send SYMBOL PERIOD TEMPLATE\n"
            + "       example auto SYMBOL NOTE PERIOD IMAGE TEAMID\n"
            + "       example download ACCOUNT BROKER SYMBOL MT4PATH\n"
            + "       example license MT4 PRODUCT");
        return 1;
    }
}
