// Stand-in for PUN classic's Photon.MonoBehaviour and Photon.PunBehaviour: a behaviour with its PhotonView and the PUN callbacks as virtuals.
namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        [System.NonSerialized]
        private PhotonView photonViewCache;

        public PhotonView photonView
        {
            get
            {
                if (photonViewCache == null)
                {
                    photonViewCache = GetComponent<PhotonView>();
                }
                return photonViewCache;
            }
        }
    }

    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToMaster()
        {
        }

        public virtual void OnDisconnectedFromPhoton()
        {
        }

        public virtual void OnJoinedRoom()
        {
        }

        public virtual void OnLeftRoom()
        {
        }
    }
}
