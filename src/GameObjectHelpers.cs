/*
 * Name-based and component-based lookups over Unity transform hierarchies, plus small helpers for
 * adding components and setting layers. The FindChild methods first test the start object's own
 * name and then delegate to FindSubChildTransform, which does the descent; they return null when
 * nothing matches and log a warning for a null start. The remaining methods walk parents, direct
 * children or the whole subtree on their own, without the name search.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectHelpers
{
	public static GameObject FindChildGameObject(GameObject StartGO, string SearchName)
	{
		GameObject RetVal = null;

		if ( StartGO )
		{
			// First check the top level of the GO itself
            if ( StartGO.name == SearchName )
			{
				RetVal = StartGO;
			}
            else
            {
                // Not at the top level, so search through the rest of the hierarchy
                Transform FoundChild = GameObjectHelpers.FindSubChildTransform(StartGO.transform, SearchName);

                if (FoundChild != null)
                {
                    RetVal = FoundChild.gameObject;
                }
			}
		}
		else
		{
			Debug.LogWarning("Invalid StartGO passed for Name search <" + SearchName + ">");
		}

		return RetVal;
	}

    /*
     * Repeated implementation of FindChildGameObject, but for Components instead of GameObjects
     */
	public static T FindChildGameObjectComponent<T>(GameObject StartGO, string SearchName) where T : Component
	{
		T RetVal = null;

		if ( StartGO )
		{
			// First check the top level of the GO itself
            if ( StartGO.name == SearchName )
			{
				// A name match on an object lacking a T component yields null; the search does not
				// go on to other objects with the same name.
				RetVal = StartGO.GetComponent<T>();
			}
            else
            {
                // Not at the top level, so search through the rest of the hierarchy
                Transform FoundChild = GameObjectHelpers.FindSubChildTransform(StartGO.transform, SearchName);

                if (FoundChild != null)
                {
                    RetVal = FoundChild.GetComponent<T>();
                }
			}
		}
		else
		{
			Debug.LogWarning("Invalid StartGO passed for Name search <" + SearchName + ">");
		}

		return RetVal;
	}

    // Search method to work with transforms
	public static Transform FindChildTransform(Transform StartTransform, string SearchName)
	{
		Transform RetVal = null;

		if ( StartTransform )
		{
			if ( StartTransform.name == SearchName )
			{
				RetVal = StartTransform;
			}
			else
			{
				RetVal = GameObjectHelpers.FindSubChildTransform(StartTransform, SearchName);
			}
		}
		else
		{
			Debug.LogWarning("Invalid StartTransform passed for Name search <" + SearchName + ">");
		}

		return RetVal;
	}

	protected static Transform FindSubChildTransform(Transform NewRoot, string SearchName)
	{
		Transform RetTransform = null;

		if ( NewRoot != null )
		{
			// Transform.Find looks only at direct children, so every child at this level is
			// checked before any deeper level of this branch is entered; a SearchName containing
			// '/' is treated by Find as a path.
			Transform NewChild = NewRoot.Find(SearchName);

			if ( NewChild )
			{
				RetTransform = NewChild;
			}
			else
			{
				int NumChildren = NewRoot.childCount;
				// Children are descended in index order and the first hit wins. Example: if A has
				// children B and C, and both C and B's child D are named X, searching A returns C
				// from the Find above; if only D matched, B's subtree is searched and D is
				// returned.
				for ( int ChildrenIt = 0; ChildrenIt < NumChildren; ChildrenIt++ )
				{
					Transform Child = NewRoot.GetChild(ChildrenIt);

					// Leaf children are skipped because their names were already tested by Find on
					// this parent.
					if ( Child.childCount > 0 )
					{
						RetTransform = FindSubChildTransform( Child, SearchName );

						if ( RetTransform != null )
						{
							break;
						}
					}
				}
			}
		}

		return RetTransform;
	}

    public static T FindParentGameObjectComponent<T>(GameObject StartGO) where T : Component
    {
        T RetVal = null;

        if (StartGO != null)
        {
            Transform TransformIt = StartGO.transform;

            // The walk starts with StartGO itself and climbs through each parent up to the
            // hierarchy root, returning the nearest T or null.
            while ( RetVal == null && TransformIt != null )
            {
                RetVal = TransformIt.GetComponent<T>();

                if (RetVal != null)
                {
                    break;
                }

                TransformIt = TransformIt.parent;
            }
        }

        return RetVal;
    }

    public static T FindOrCreateComponentOnGameObject<T>(GameObject inGameObject) where T : Component
    {
        T RetVal = null;

        if (inGameObject != null)
        {
            RetVal = inGameObject.GetComponent<T>();

            if (RetVal == null)
            {
                RetVal = inGameObject.AddComponent<T>();
            }
        }

        return RetVal;
    }

    public static List<T> GetComponentsInDirectChildren<T>(GameObject inGameObject) where T : Component
    {
        List<T> ReturnComponents = new List<T>();

        // Only immediate children are scanned; neither inGameObject itself nor grandchildren
        // contribute, and a childless object yields an empty list rather than null.
        Transform ParentTransform = inGameObject.transform;
        int ChildCount = ParentTransform.childCount;

        for (int ChildIndex = 0; ChildIndex < ChildCount; ++ChildIndex)
        {
            Transform ChildTransform = ParentTransform.GetChild(ChildIndex);

            T[] ChildComponents = ChildTransform.GetComponents<T>();

            if (ChildComponents.Length > 0)
            {
                ReturnComponents.AddRange(ChildComponents);
            }
        }

        return ReturnComponents;
    }

    public static void SetLayerRecursively(GameObject obj, int newLayer)
    {
        if (null == obj)
        {
            return;
        }

        obj.layer = newLayer;

        // Enumerating a Transform yields its direct children, so the recursion applies newLayer
        // depth-first to the whole subtree under obj.
        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }
}
