/*
 * Empty subclass placing the shared ui GenericModalChild in this game's namespace.
 */
using UnityEngine;
using com.lantavik.ui;

namespace com.lantavik.travelchef
{
    public class GenericModalChild : com.lantavik.ui.GenericModalChild
    {
    }
}
