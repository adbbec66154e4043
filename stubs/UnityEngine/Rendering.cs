// Stand-in for the engine's rendering types: textures, materials, shaders, meshes and renderers, holding the values the game sets and reads.
namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class RenderTexture : Texture
    {
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
    }

    public class Shader : Object
    {
    }

    public class ShaderVariantCollection : Object
    {
    }

    public static class Graphics
    {
    }

    public static class RenderSettings
    {
    }

    public class Mesh : Object
    {
    }

    public class MeshFilter : Component
    {
    }

    public class Renderer : Component
    {
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
    }

    public class TextMesh : Component
    {
    }

    public class Light : Behaviour
    {
    }

    public static class Gizmos
    {
    }

    public class Camera : Behaviour
    {
    }
}
