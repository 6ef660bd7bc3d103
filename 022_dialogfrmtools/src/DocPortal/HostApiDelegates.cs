/*
 * The host callbacks that structHostApi hands to dpconnect.dll (dpinit_setHostAPI): the portal calls them to
 * begin a host action on an object, name its parent, set a property and commit the object's state. Their
 * parameters mirror the dpstate_* functions that DpConnect imports for the other direction.
 */
namespace DocPortal
{
  public delegate int HostBeginHostAction(string objectName, string objectId, string stateName, int actionId);

  public delegate DP_RETURN_CODE HostSetParentObject(int stateId, string parentObjectName, string parentObjectId);

  public delegate DP_RETURN_CODE HostSetActionProperty(int stateId, string property, string value);

  public delegate DP_RETURN_CODE HostCommitObjectState(int stateId);
}
