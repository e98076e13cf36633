/*
 * Serializes a slots Transform and implements IHasChanged with an empty HasChanged.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace IdleDefense
{
    public class Inventory : MonoBehaviour, IHasChanged
    {
        [SerializeField] private Transform slots;
        
        public void HasChanged()
        {
        }
    }
}
