/*
 * Stand-in for the engine's UI package: a toggle is a plain on/off flag.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    public class Toggle : MonoBehaviour
    {
        public bool isOn;
    }
}
