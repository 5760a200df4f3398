// Stand-in for TeltevelLib's BackupTimer: there is no product list of the maker's to read here.
namespace TeltevelLib
{
    public static class BackupTimer
    {
        public static void ReadTeltevelLibProducts()
        {
        }
    }
}
