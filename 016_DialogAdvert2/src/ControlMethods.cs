/*
 * The COM dispatch ids of IAdvert2Control's methods (IAdvert2Control.cs). The host calls the control
 * through these ids; each member has its own number.
 */
namespace Dialog.Advert2
{
    public enum ControlMethods
    {
        CreateBanner = 1,
        GetParams = 2,
        PushButton = 3,
        Hide = 4,
        Show = 5,
        DrawText = 6,
    }
}
