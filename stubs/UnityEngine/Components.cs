// Stand-in for Unity: the components that only keep what the scripts set (renderers and their property blocks,
// Animator, ParticleSystem emission, CanvasGroup, Tilemap, UI Text and Image, Volume with WhiteBalance),
// for the example's status to read. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        internal Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        public void SetVector(string name, Vector4 value) => vectors[name] = value;

        public Vector4 GetVector(string name) => vectors.TryGetValue(name, out Vector4 value) ? value : default;
    }

    public class Renderer : Component
    {
        private Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        public void GetPropertyBlock(MaterialPropertyBlock properties) => properties.vectors = new Dictionary<string, Vector4>(vectors);

        public void SetPropertyBlock(MaterialPropertyBlock properties) => vectors = new Dictionary<string, Vector4>(properties.vectors);
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public sealed class Animator : Component
    {
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetFloat(string name, float value) => parameters[name] = value;

        public void SetInteger(string name, int value) => parameters[name] = value;

        public void SetBool(string name, bool value) => parameters[name] = value;

        /// <summary>
        /// The trigger stays true until it is set again; in Unity an Animator consumes a trigger
        /// when a transition uses it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
    }

    public sealed class ParticleSystem : Component
    {
        private bool emitting = true;

        public EmissionModule emission => new EmissionModule { system = this };

        public struct EmissionModule
        {
            internal ParticleSystem system;

            public bool enabled
            {
                get => system.emitting;
                set => system.emitting = value;
            }
        }
    }

    public sealed class CanvasGroup : Component
    {
        public float alpha = 1;
    }
}

namespace UnityEngine.Tilemaps
{
    public sealed class Tilemap : Component
    {
        /// <summary>
        /// A plain field with a fixed default here; Unity's Tilemap.cellSize is read-only and comes
        /// from the parent Grid.
        /// </summary>
        public Vector3 cellSize = new Vector3(1, 1, 0);
    }
}

namespace UnityEngine.UI
{
    public sealed class Text : Component
    {
        public string text = "";
    }

    public sealed class Image : Component
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.Rendering
{
    public sealed class Volume : Component
    {
        public VolumeProfile profile = new VolumeProfile();
    }

    public sealed class VolumeProfile
    {
        private readonly List<VolumeComponent> components = new List<VolumeComponent>();

        public T Add<T>() where T : VolumeComponent, new()
        {
            var component = new T();
            components.Add(component);
            return component;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    public abstract class VolumeComponent
    {
    }

    public sealed class ClampedFloatParameter
    {
        /// <summary>
        /// Stored exactly as written here; Unity's ClampedFloatParameter keeps its value within its
        /// min and max.
        /// </summary>
        public float value;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class WhiteBalance : VolumeComponent
    {
        public readonly ClampedFloatParameter temperature = new ClampedFloatParameter();
    }
}
