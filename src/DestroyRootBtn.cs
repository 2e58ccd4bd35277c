/*
 * Releasing the pointer over this object destroys its whole top-level hierarchy, not just this
 * object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DestroyRootBtn : MonoBehaviour, IPointerUpHandler
{
    public void OnPointerUp(PointerEventData eventData)
    {
        Destroy(transform.root.gameObject);
    }
}
