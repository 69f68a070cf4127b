// Stand-in for Grid Framework's grid renderer: its enabled flag says whether the grid is shown.
using UnityEngine;

namespace GridFramework.Renderers
{
    public class GridRenderer : MonoBehaviour
    {
    }
}
