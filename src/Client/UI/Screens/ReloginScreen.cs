/*
 * Declares a component type with no members or behaviour.
 */
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class ReloginScreen : MonoBehaviour
    {
    }
}
