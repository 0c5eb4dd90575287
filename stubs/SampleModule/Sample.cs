// A stand-in plug-in module for trying the process.
using System;

namespace SampleModule
{
    public class Sample
    {
        public Sample()
        {
            Console.WriteLine("Sample module says hello");
        }
    }
}
