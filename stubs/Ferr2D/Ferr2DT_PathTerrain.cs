// Stand-in for the Ferr2D terrain plug-in: the rail pieces are plain objects with a collider and
// a renderer beside this component.
using UnityEngine;

public class Ferr2DT_PathTerrain : MonoBehaviour { }
