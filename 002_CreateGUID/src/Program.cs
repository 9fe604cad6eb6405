/*
 * Prints 100 random GUIDs, one per line, then waits for console input before exiting.
 */
using System;

namespace CreateGUID
{
    class Program
    {
        static void Main(string[] args)
        {
            for (var i=0;i<100;i++)
            {
                Guid newid = Guid.NewGuid();
                // The default format is hyphenated lowercase hex, so it is uppercased here.
                Console.WriteLine(newid.ToString().ToUpper());
            }
            Console.Read();
        }
    }
}
