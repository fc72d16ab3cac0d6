/*
 * At start sets the MeshRenderer's sorting order to order, if one exists.
 */
using UnityEngine;

public class SetSortingOrder : MonoBehaviour
{

    public int order;

    // Use this for initialization
    void Start()
    {
        MeshRenderer sprite = GetComponent<MeshRenderer>();
        if (null != sprite)
            sprite.sortingOrder = order;
    }
}
