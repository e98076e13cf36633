/*
 * Unity component that attaches a smoke renderer to a pipe transform and keeps it drawn one
 * sorting step behind the character's layer.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class A9MachineSmoke : MonoBehaviour
    {
        public Renderer machineSmokeFx;
        public Transform pipe;
        public Renderer characterLayer;
        // Use this for initialization
        void Start()
        {
            // The prefab reference is replaced by the spawned instance, so Update works on that
            // copy.
            machineSmokeFx = UIHelper.instantiate<Renderer>(this.machineSmokeFx, this.pipe);
        }

        // Update is called once per frame
        void Update()
        {
            // The sorting order is reread each frame, so the smoke follows any change to the
            // character's order.
            machineSmokeFx.sortingOrder = this.characterLayer.sortingOrder - 1;
        }
    }
}
