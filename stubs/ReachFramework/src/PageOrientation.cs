// Stands in for System.Printing.PageOrientation of ReachFramework (WPF printing), with its values.
namespace System.Printing
{
    public enum PageOrientation
    {
        Unknown = 0,
        Landscape = 1,
        Portrait = 2,
        ReverseLandscape = 3,
        ReversePortrait = 4
    }
}
