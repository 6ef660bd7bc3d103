/*
 * The COM dispatch ids of IAdvert2Control's properties; they follow the method ids of ControlMethods.
 */
namespace Dialog.Advert2
{
    public enum ControlProperties
    {
        AdvertDbFolder = 101,
        OfflineMode = 102,
    }
}
