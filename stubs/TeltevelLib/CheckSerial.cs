// Stand-in for TeltevelLib's CheckSerial: the maker's licence web service that gives a product's
// guarantee date can't be had here, so this stand-in always refuses and grants no date.
using System;

namespace TeltevelLib
{
    public static class CheckSerial
    {
        public static DateTime readGuaranteeDateFromWebpro(string programKey)
        {
            return DateTime.MinValue;
        }
    }
}
