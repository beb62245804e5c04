using UnityEngine;

/// <summary>
/// Points a copied skin at the bones of the skeleton it now sits on.
/// </summary>
public static class SkinnedMeshBoneFixer
{
    /// <summary>
    /// Each bone is swapped for the same-named transform under rootBone; bones not found there are
    /// kept.
    /// </summary>
    public static void RemeshSkin(ref SkinnedMeshRenderer renderer)
    {
        Transform[] bones = renderer.bones;
        for (int i = 0; i < bones.Length; i++)
        {
            if (bones[i] == null)
            {
                continue;
            }
            Transform found = findBone(renderer.rootBone, bones[i].name);
            if (found != null)
            {
                bones[i] = found;
            }
        }
        renderer.bones = bones;
    }

    static Transform findBone(Transform root, string name)
    {
        if (root.name == name)
        {
            return root;
        }
        for (int i = 0; i < root.childCount; i++)
        {
            Transform found = findBone(root.GetChild(i), name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
