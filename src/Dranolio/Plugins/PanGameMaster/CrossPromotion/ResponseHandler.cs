/*
 * Declares a callback that receives a UnityWebRequest's async operation, to read its reply.
 */
using UnityEngine.Networking;

namespace Dranolio.Plugins.PanGameMaster.CrossPromotion
{
    public delegate void ResponseHandler(UnityWebRequestAsyncOperation op);
}
