// Stand-in for the render pipeline packages, com.unity.render-pipelines.core and .universal (post-processing volumes, URP Vignette), written for this project; only the members that the project calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Rendering
{
    public abstract class VolumeComponent { }

    public class VolumeParameter<T>
    {
        protected T m_Value;
        public VolumeParameter(T value) { m_Value = value; }
        public virtual T value { get => m_Value; set => m_Value = value; }
    }

    public class ClampedFloatParameter : VolumeParameter<float>
    {
        public float min, max;
        public ClampedFloatParameter(float value, float min, float max) : base(Mathf.Clamp(value, min, max)) { this.min = min; this.max = max; }
        public override float value { get => m_Value; set => m_Value = Mathf.Clamp(value, min, max); }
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
            if (TryGet(out T _)) throw new InvalidOperationException("Component already exists in the volume");
            var c = (T)Activator.CreateInstance(typeof(T), true);
            components.Add(c);
            return c;
        }
    }

    public class Volume : Behaviour
    {
        private VolumeProfile m_Profile;
        public VolumeProfile profile { get => m_Profile ??= new VolumeProfile(); set => m_Profile = value; }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class Vignette : VolumeComponent
    {
        public ColorParameter color = new ColorParameter(Color.black);
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }
}
