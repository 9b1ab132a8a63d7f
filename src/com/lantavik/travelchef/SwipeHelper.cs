/*
 * Has no members of its own beyond MonoBehaviour.
 */
using UnityEngine;

namespace com.lantavik.travelchef
{
    public class SwipeHelper : MonoBehaviour
    {
    }
}
