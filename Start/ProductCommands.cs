using System;
using Brimerel.Chromeleon;

namespace Start
{
    internal static partial class Program
    {
        [Command("product", "                  prints the product and version details (part 011)")]
        internal static int Product(string[] args)
        {
            // The labels are padded to the same width so that every value starts in the same
            // column.
            Console.WriteLine("Name:               " + ProductInfo.Name);
            Console.WriteLine("Product name:       " + ProductInfo.ProductName);
            Console.WriteLine("Short name:         " + ProductInfo.ShortName);
            Console.WriteLine("Company:            " + ProductInfo.Company);
            Console.WriteLine("Copyright:          " + ProductInfo.Copyright);
            Console.WriteLine("Version:            " + ProductInfo.Version);
            Console.WriteLine("Version string:     " + ProductInfo.VersionString);
            Console.WriteLine("Version name:       " + ProductInfo.ProductVersionName);
            Console.WriteLine("Data layer version: " + ProductInfo.DataLayerVersion);
            return 0;
        }
    }
}
