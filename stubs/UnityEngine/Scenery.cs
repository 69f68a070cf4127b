// Stand-in for what Unity draws and plays: Renderer, Material, AudioSource, AudioListener,
// ParticleSystem, Terrain, TerrainData and TreeInstance. They keep their state; nothing is drawn or heard.
namespace UnityEngine
{
    public class Material
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public float pitch = 1;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            // Only flags the source as playing; unlike Unity, no clip is heard.
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
        public static bool pause { get; set; }
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission;
    }

    public struct TreeInstance
    {
        public Vector3 position;
        public float widthScale;
        public float heightScale;
        public Color color;
        public Color lightmapColor;
        public int prototypeIndex;
    }

    public class TerrainData
    {
        public Vector3 size;
        public TreeInstance[] treeInstances = new TreeInstance[0];
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData = new TerrainData();

        public static Terrain activeTerrain { get { return FindObjectOfType<Terrain>(); } }

        /// <summary>
        /// Empty, whereas Unity's Flush pushes terrain changes to the drawn terrain.
        /// </summary>
        public void Flush()
        {
        }
    }
}
