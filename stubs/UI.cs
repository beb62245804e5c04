// Stand-in for the UI, text, post-processing volume, web request and navmesh packages: state only.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.Rendering
{
    public class Volume : Behaviour { }

    public class VolumeComponent { }

    public class VolumeStack
    {
        private readonly Dictionary<Type, VolumeComponent> components = new Dictionary<Type, VolumeComponent>();

        public T GetComponent<T>() where T : VolumeComponent, new()
        {
            if (!components.TryGetValue(typeof(T), out var component)) components[typeof(T)] = component = new T();
            return (T)component;
        }
    }

    public sealed class VolumeManager
    {
        public static VolumeManager instance { get; } = new VolumeManager();
        public VolumeStack stack { get; set; } = new VolumeStack();
    }

    public class ColorParameter
    {
        public Color value;
        public bool overrideState;

        public ColorParameter(Color value, bool overrideState = false)
        {
            this.value = value;
            this.overrideState = overrideState;
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class Vignette : VolumeComponent { }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public override bool isDone => true;
    }

    // Reads a local file; the operation is complete as soon as SendWebRequest returns.
    public class UnityWebRequest
    {
        public string url { get; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        private UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Reads url as a local file path, synchronously, and a missing file throws here;
            // Unity's UnityWebRequest sends the request asynchronously and reports failures
            // through the request instead.
            downloadHandler.text = File.ReadAllText(url);
            return new UnityWebRequestAsyncOperation();
        }
    }
}

namespace Unity.AI.Navigation
{
    public class NavMeshSurface : Behaviour { }
}
