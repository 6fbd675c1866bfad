/*
 * Spawns a prefab and parents it under a named object found anywhere in a hierarchy, or reparents
 * existing objects, optionally with a local pose. FindCreateAndAttachGameObject finds the target
 * through GameObjectHelpers.FindChildGameObject, instantiates the prefab, then hands both to the
 * positioned AttachToGameObject overload. The other overloads differ only in taking a Transform
 * target or in leaving the pose alone.
 */
using UnityEngine;

public class AttachmentHelpers
{
	public static GameObject FindCreateAndAttachGameObject(GameObject PrefabToSpawn, GameObject SearchRootGO, string SearchTargetName, Vector3 LocalPosition, Quaternion LocalRotation)
	{
		GameObject RetVal = null;

        // Both inputs are checked together; the else branch below logs each one that is null, so
        // passing two nulls gives two warnings and a null result.
        if (SearchRootGO!=null && PrefabToSpawn!=null)
        {
            // The root itself counts as a match if its own name equals SearchTargetName, so the
            // prefab may be parented directly under SearchRootGO.
            GameObject TargetGO = GameObjectHelpers.FindChildGameObject(SearchRootGO, SearchTargetName);

		    if ( TargetGO != null )
		    {
			    GameObject NewSuite = Object.Instantiate(PrefabToSpawn) as GameObject;

			    if ( NewSuite != null )
			    {
				    // Attach the spawned prefab to the location target
                    bool bDidAttach = AttachToGameObject(NewSuite, TargetGO, LocalPosition, LocalRotation);

                    if ( bDidAttach )
                    {
					    RetVal = NewSuite;
                    }
                    else
                    {
                        // The instance is destroyed rather than left unparented in the scene, so a
                        // null return does not leave a stray copy behind.
                        Object.Destroy(NewSuite);
                    }
                }
                else
                {
				    Debug.LogWarning("Failed to create prefab for GO <" + PrefabToSpawn.name + ">");
                }
            }
            else
            {
                Debug.LogWarning("Failed to find GameObject under root <" + SearchRootGO.name + "> with name <" + SearchTargetName + ">");
            }
        }
        else
        {
            if ( SearchRootGO == null )
            {
                Debug.LogWarning("Passed null SearchRootGO");
            }

            if ( PrefabToSpawn == null )
            {
                Debug.LogWarning("Passed null PrefabToSpawn");
            }
        }

		return RetVal;
	}

	public static bool AttachToGameObject(GameObject ItemToAttach, GameObject AttachmentTarget, Vector3 LocalPosition, Quaternion LocalRotation)
	{
		bool bDidAttach = false;

		if ( ItemToAttach != null && AttachmentTarget != null )
		{
			Transform ItemTransform = ItemToAttach.transform;

			// Assigning parent keeps the item's world pose, so the next two lines then overwrite
			// it with a pose relative to the target.
			ItemTransform.parent = AttachmentTarget.transform;
            ItemTransform.localPosition = LocalPosition;
            ItemTransform.localRotation = LocalRotation;

			bDidAttach = true;
		}

		return bDidAttach;
	}

    public static bool AttachToGameObject(GameObject ItemToAttach, GameObject AttachmentTarget)
    {
        bool bDidAttach = false;

        if (ItemToAttach != null && AttachmentTarget != null)
        {
            Transform ItemTransform = ItemToAttach.transform;

            // Only the parent changes here; with no local pose given, the item stays where it was
            // in world space.
            ItemTransform.parent = AttachmentTarget.transform;

            bDidAttach = true;
        }

        return bDidAttach;
    }

	public static bool AttachToGameObject(GameObject ItemToAttach, Transform TargetTransform, Vector3 LocalPosition, Quaternion LocalRotation)
	{
		bool bDidAttach = false;

		if ( ItemToAttach != null && TargetTransform != null )
		{
			Transform ItemTransform = ItemToAttach.transform;

			ItemTransform.parent = TargetTransform;
            ItemTransform.localPosition = LocalPosition;
            ItemTransform.localRotation = LocalRotation;

			bDidAttach = true;
		}

		return bDidAttach;
	}

	public static bool AttachToTransform(GameObject ItemToAttach, Transform TargetTransform)
	{
		bool bDidAttach = false;

		if ( ItemToAttach != null && TargetTransform != null )
		{
			Transform ItemTransform = ItemToAttach.transform;

			ItemTransform.parent = TargetTransform;

			bDidAttach = true;
		}

		return bDidAttach;
	}
}
