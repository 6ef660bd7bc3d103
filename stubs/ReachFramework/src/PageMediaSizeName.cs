// Stands in for System.Printing.PageMediaSizeName of ReachFramework (WPF printing): the member 021 uses, with its value.
namespace System.Printing
{
    public enum PageMediaSizeName
    {
        Unknown = 0,
        ISOA4 = 8
    }
}
