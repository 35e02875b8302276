/*
 * Converts bytes to binary megabytes: 1,048,576 bytes gives 1.0.
 */
namespace NorroNix.Domain.Extensions
{
    public static class DoubleExtensions
    {
        public static double BytesToMegabytes(long bytes)
        {
            return bytes / 1024d / 1024d;
        }
    }
}
