/*
 * Declares an empty MonoBehaviour component in IdleDefense with no members.
 */
using DG.Tweening;
using UnityEngine;

namespace IdleDefense
{
    public class BuyEquipmentPack : MonoBehaviour
    {
        

    }
}
