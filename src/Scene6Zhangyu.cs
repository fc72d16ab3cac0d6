/*
 * Empty component whose Start and Update hold no statements.
 */
using UnityEngine;

public class Scene6Zhangyu : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
