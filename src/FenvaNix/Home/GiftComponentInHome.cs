/*
 * A pooled UI component named "gift_component", created under the given parent transform.
 */
using UnityEngine;
namespace FenvaNix
{
    public class GiftComponentInHome : WPoolUIComponent
    {
        public GiftComponentInHome(Transform parent) : base("gift_component", parent)
        {
        }
    }
}
