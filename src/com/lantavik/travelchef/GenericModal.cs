/*
 * Empty subclass placing the shared ui GenericModal in this game's namespace.
 */
using UnityEngine;
using com.lantavik.gamemgmt;
using com.lantavik.ui;
using UnityEngine.Events;
using UnityEngine.UI;

namespace com.lantavik.travelchef
{
    public class GenericModal : com.lantavik.ui.GenericModal
    {
    }
}
