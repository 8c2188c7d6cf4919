// Stands in for the phone (Android) that hosts the app: reads commands, one a line, and prints the screen after each.
using System;

internal static class Program
{
    private static void Main()
    {
        using (var phone = Phone.Start())
        {
            Console.WriteLine(phone.Screen);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                Console.WriteLine();
                Console.WriteLine(phone.Run(line));
            }
        }
    }
}
