// Stand-in for the render pipeline packages, com.unity.render-pipelines.core and .universal (post-processing volumes, URP Vignette), written for this project; only the members that the project calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Rendering
{
    public abstract class VolumeComponent { }

    public class VolumeParameter<T>
    {
        public T value;
        public VolumeParameter(T value) { this.value = value; }
    }

    public class ClampedFloatParameter : VolumeParameter<float>
    {
        /// <summary>
        /// Min and max are ignored, so the value is never clamped, unlike the render pipeline
        /// package, which keeps the value within them.
        /// </summary>
        public ClampedFloatParameter(float value, float min, float max) : base(value) { }
    }

    public class ColorParameter : VolumeParameter<Color>
    {
        public ColorParameter(Color value) : base(value) { }
    }

    public class VolumeProfile
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (var c in components) if (c is T t) { component = t; return true; }
            component = null;
            return false;
        }

        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            var c = (T)Activator.CreateInstance(typeof(T), true);
            components.Add(c);
            return c;
        }
    }

    public class Volume : Behaviour
    {
        public VolumeProfile profile;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class Vignette : VolumeComponent
    {
        public ColorParameter color = new ColorParameter(new Color(0, 0, 0));
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }
}
