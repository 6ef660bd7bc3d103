/*
 * The bubble sizes the user can choose; each value is the percentage of the normal size.
 */
namespace VALVIVEX.Tools.UI.Bubble
{
    internal enum UserScalingEnum
    {
        Smaller = 80,
        Normal = 100,
        Bigger = 125,
        Biggest = 150,
    }
}
