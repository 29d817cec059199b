// Stand-in for the BeldeBex.Win desktop program that AlvaLin updates and starts (not in this repo).
using System;

namespace BeldeBex.Win
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("BeldeBex.Win started");
        }
    }
}
