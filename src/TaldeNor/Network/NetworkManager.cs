/*
 * Declares the network singleton; its Awake only runs the base setup, and its per-frame Update is
 * empty.
 */
namespace TaldeNor.Network
{
    using TaldeNor.DesignPatterns;
    using UnityEngine;

    public class NetworkManager : Singleton<NetworkManager>
    {

        protected override void Awake()
        {
            base.Awake();
        }

        // Update is called once per frame
        void Update()
        {
            
        }
    }

}
