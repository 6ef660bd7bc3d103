/*
 * The COM dispatch ids of the event interface IAdvert2ControlEvents, which the host sinks.
 */
namespace Dialog.Advert2
{
    public enum ControlEvents
    {
        ButtonClick = 1,
    }
}
