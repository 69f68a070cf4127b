// Stand-in for the Standard Assets' CombineChildren, which batches the meshes under an object for
// rendering; with nothing rendered here it has nothing to do.
using UnityEngine;

public class CombineChildren : MonoBehaviour
{
}
