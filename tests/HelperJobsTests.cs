using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HelperJobsTests : WorldTest {

	/// <summary>
	/// Uses the parent setter, which keeps world placement, so the new child stays where it was in
	/// the world and its local position becomes that spot minus the parent's position.
	/// </summary>
	private static GameObject Child(string name, GameObject parent) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	private static Camera AddCamera(string name, Vector3 position, float size) {
		Camera cam = new GameObject(name).AddComponent<Camera>();
		cam.transform.position = position;
		cam.orthographicSize = size;
		return cam;
	}

	private static void AssertRect(float x, float y, float width, float height, Rect rect) {
		Assert.Equal(x, rect.x, 4);
		Assert.Equal(y, rect.y, 4);
		Assert.Equal(width, rect.width, 4);
		Assert.Equal(height, rect.height, 4);
	}

	// Job 12

	[Fact]
	public void ViewportCameraFollowsItsCornersSeenByTheMainCamera() {
		// main camera at the origin, size 3: the screen shows x -4..4 and y -3..3
		AddCamera("Main", new Vector3(0f, 0f, -10f), 3f).gameObject.tag = "MainCamera";
		// No sourceCamera is set, so the expected numbers come from the main camera's screen.
		UIViewport viewport = new GameObject("Viewport").AddComponent<UIViewport>();
		viewport.topLeft = new GameObject("TL").transform;
		viewport.topLeft.position = new Vector3(-4f, 3f, 0f);
		viewport.bottomRight = new GameObject("BR").transform;
		viewport.fullSize = 2f;

		// BR is still at the origin, the screen's centre, so the corners span viewport x 0..0.5
		// and y 0.5..1, and the size is fullSize times the height share: 2 × 0.5 = 1.
		Engine.Frame(0.02f);
		AssertRect(0f, 0.5f, 0.5f, 0.5f, viewport.camera.rect);
		Assert.Equal(1f, viewport.camera.orthographicSize, 4);

		// Now the corners are the screen's own corners, giving the full rect and size 2 × 1 = 2.
		viewport.bottomRight.position = new Vector3(4f, -3f, 0f);
		Engine.Frame(0.02f);
		AssertRect(0f, 0f, 1f, 1f, viewport.camera.rect);
		Assert.Equal(2f, viewport.camera.orthographicSize, 4);
	}

	[Fact]
	public void ViewportRectAndSizeComeFromTheCornersOnTheSourceCamerasScreen() {
		AddCamera("Main", new Vector3(0f, 0f, -10f), 5f).gameObject.tag = "MainCamera";
		// source at (10, 20), size 3: it shows x 6..14 and y 17..23 on 800x600
		Camera source = AddCamera("Source", new Vector3(10f, 20f, -10f), 3f);
		UIViewport viewport = new GameObject("Viewport").AddComponent<UIViewport>();
		viewport.sourceCamera = source;
		viewport.topLeft = new GameObject("TL").transform;
		viewport.topLeft.position = new Vector3(8f, 22f, 0f);	// screen (200, 500)
		viewport.bottomRight = new GameObject("BR").transform;
		viewport.bottomRight.position = new Vector3(12f, 20.5f, 0f);	// screen (600, 350)
		viewport.fullSize = 4f;

		// Dividing screen pixels by 800 and 600: x 200/800 = 0.25, y from the lower corner
		// 350/600, width 400/800 = 0.5, height 150/600 = 0.25, and size 4 × 0.25 = 1.
		Engine.Frame(0.02f);
		AssertRect(0.25f, 350f / 600f, 0.5f, 0.25f, viewport.camera.rect);
		Assert.Equal(1f, viewport.camera.orthographicSize, 4);
		// The source camera's own rect stays full screen, and the main camera at size 5 would map
		// the corners elsewhere, so the corners are read on sourceCamera alone.
		AssertRect(0f, 0f, 1f, 1f, source.rect);
	}

	// Job 13

	[Fact]
	public void FindCreateAndAttachSpawnsThePrefabUnderTheNamedObject() {
		GameObject prefab = new GameObject("Prefab");
		GameObject root = new GameObject("Root");
		// Socket sits two levels below root, so the name search has to go deeper than the direct
		// children.
		GameObject socket = Child("Socket", Child("Arm", root));
		socket.transform.position = new Vector3(1f, 2f, 3f);
		// A quarter turn about z: it becomes the spawn's local rotation only, and as Socket is
		// unrotated the world position is (1,2,3) + (0,1,0) = (1,3,3).
		Quaternion turn = new Quaternion(0f, 0f, 0.7071068f, 0.7071068f);

		GameObject spawned = AttachmentHelpers.FindCreateAndAttachGameObject(prefab, root, "Socket", new Vector3(0f, 1f, 0f), turn);

		Assert.Equal("Prefab(Clone)", spawned.name);
		Assert.Same(socket.transform, spawned.transform.parent);
		Assert.True(spawned.transform.localPosition == new Vector3(0f, 1f, 0f));
		Assert.True(spawned.transform.localRotation == turn);
		Assert.True(spawned.transform.position == new Vector3(1f, 3f, 3f));
	}

	[Fact]
	public void FindChildGameObjectMatchesItselfThenSearchesDepthFirstAndFollowsPaths() {
		GameObject root = new GameObject("Root");
		GameObject deep = Child("Target", Child("Inner", Child("First", root)));
		GameObject shallow = Child("Target", Child("Second", root));

		Assert.Same(root, GameObjectHelpers.FindChildGameObject(root, "Root"));
		// Both branches hold a Target; the one under First wins, since a depth-first search meets
		// it first.
		Assert.Same(deep, GameObjectHelpers.FindChildGameObject(root, "Target"));
		Assert.Same(shallow, GameObjectHelpers.FindChildGameObject(root, "Second/Target"));
		// A path need not start at a direct child: Inner is two levels down.
		Assert.Same(deep, GameObjectHelpers.FindChildGameObject(root, "Inner/Target"));
		Assert.Null(GameObjectHelpers.FindChildGameObject(root, "Missing"));

		Assert.Null(GameObjectHelpers.FindChildGameObject(null, "Root"));
		Assert.Contains("Warning: Invalid StartGO passed for Name search <Root>", Console.ToString());
	}

	[Fact]
	public void FindCreateAndAttachFailsWithNullAndLeavesNoCopy() {
		GameObject prefab = new GameObject("Prefab");
		GameObject root = new GameObject("Root");

		Assert.Null(AttachmentHelpers.FindCreateAndAttachGameObject(prefab, root, "Missing", Vector3.zero, Quaternion.identity));
		Assert.Null(AttachmentHelpers.FindCreateAndAttachGameObject(prefab, null, "Root", Vector3.zero, Quaternion.identity));
		Assert.Null(AttachmentHelpers.FindCreateAndAttachGameObject(null, root, "Root", Vector3.zero, Quaternion.identity));
		// Destroy takes effect at the end of a frame, so a frame runs before counting: a copy the
		// failing calls made and destroyed would be gone, while one left behind is still counted.
		Engine.Frame(0.02f);

		int clones = 0;
		foreach (Transform t in (Transform[])Object.FindObjectsOfType(typeof(Transform))) {
			if (t.name == "Prefab(Clone)") clones++;
		}
		Assert.Equal(0, clones);
		string log = Console.ToString();
		Assert.Contains("Warning: Failed to find GameObject under root <Root> with name <Missing>", log);
		Assert.Contains("Warning: Passed null SearchRootGO", log);
		Assert.Contains("Warning: Passed null PrefabToSpawn", log);
	}

	[Fact]
	public void AttachSetsTheLocalPlacementOrKeepsTheWorldPosition() {
		GameObject target = new GameObject("Target");
		target.transform.position = new Vector3(1f, 2f, 0f);
		GameObject placed = new GameObject("Placed");
		GameObject kept = new GameObject("Kept");
		kept.transform.position = new Vector3(5f, 5f, 0f);
		GameObject keptToTransform = new GameObject("KeptToTransform");
		keptToTransform.transform.position = new Vector3(-3f, 0f, 0f);

		Assert.True(AttachmentHelpers.AttachToGameObject(placed, target.transform, new Vector3(0f, 0f, 2f), Quaternion.identity));
		// The local offset (0,0,2) under a target at (1,2,0) lands at world (1,2,2).
		Assert.True(placed.transform.position == new Vector3(1f, 2f, 2f));

		Assert.True(AttachmentHelpers.AttachToGameObject(kept, target));
		Assert.Same(target.transform, kept.transform.parent);
		Assert.True(kept.transform.position == new Vector3(5f, 5f, 0f));

		Assert.True(AttachmentHelpers.AttachToTransform(keptToTransform, target.transform));
		Assert.Same(target.transform, keptToTransform.transform.parent);
		// Without a placement the world spot (-3,0,0) is kept, so the local position is (-3,0,0) −
		// (1,2,0) = (-4,-2,0).
		Assert.True(keptToTransform.transform.localPosition == new Vector3(-4f, -2f, 0f));

		Assert.False(AttachmentHelpers.AttachToGameObject(kept, (GameObject)null));
	}

	[Fact]
	public void ComponentLookupsClimbToParentsAndReachOnlyDirectChildren() {
		GameObject root = new GameObject("Root");
		Animation rootAnimation = root.AddComponent<Animation>();
		GameObject child = Child("Child", root);
		GameObject grandchild = Child("Grandchild", child);
		Animation ownAnimation = grandchild.AddComponent<Animation>();
		BoxCollider childBox = child.AddComponent<BoxCollider>();
		grandchild.AddComponent<BoxCollider>();

		// Child has no Animation, so the search climbs to Root; Grandchild's own Animation is
		// taken before any parent's.
		Assert.Same(rootAnimation, GameObjectHelpers.FindParentGameObjectComponent<Animation>(child));
		Assert.Same(ownAnimation, GameObjectHelpers.FindParentGameObjectComponent<Animation>(grandchild));
		Assert.Null(GameObjectHelpers.FindParentGameObjectComponent<Camera>(grandchild));

		List<BoxCollider> boxes = GameObjectHelpers.GetComponentsInDirectChildren<BoxCollider>(root);
		// Only Child's box comes back: the box on Grandchild sits below a direct child.
		Assert.Equal(new[] { childBox }, boxes);
	}

	[Fact]
	public void FindOrCreateAddsNoDuplicateAndSetLayerReachesTheWholeTree() {
		GameObject root = new GameObject("Root");
		GameObject grandchild = Child("Grandchild", Child("Child", root));

		BoxCollider created = GameObjectHelpers.FindOrCreateComponentOnGameObject<BoxCollider>(root);
		Assert.Same(created, GameObjectHelpers.FindOrCreateComponentOnGameObject<BoxCollider>(root));
		Assert.Single(root.GetComponents<BoxCollider>());

		GameObjectHelpers.SetLayerRecursively(root, 8);
		Assert.Equal(8, root.layer);
		Assert.Equal(8, grandchild.transform.parent.gameObject.layer);
		Assert.Equal(8, grandchild.layer);
	}

	// Job 14

	[Fact]
	public void SmerpOfVectorsEasesBetweenThePoints() {
		// The expected fractions match 3t² − 2t³: at t = 0.75 that is 1.6875 − 0.84375 = 0.84375,
		// so x = 32 × 0.84375 = 27, y = 54, and z stays 8.
		Vector3 at = InterpHelpers.Smerp(new Vector3(0f, 0f, 8f), new Vector3(32f, 64f, 8f), 0.75f);
		Assert.True(at == new Vector3(27f, 54f, 8f));	// 0.84375 of the way
	}

	[Fact]
	public void SmerpKeepsTheEndsAndTheMiddleAndEasesIn() {
		Assert.Equal(10f, InterpHelpers.Smerp(10f, 26f, 0f), 5);
		Assert.Equal(12.5f, InterpHelpers.Smerp(10f, 26f, 0.25f), 5);	// 0.15625 of the way
		Assert.Equal(18f, InterpHelpers.Smerp(10f, 26f, 0.5f), 5);
		Assert.Equal(26f, InterpHelpers.Smerp(10f, 26f, 1f), 5);

		// At t = 0.25 the fraction is 0.15625: 4 + 16 × 0.15625 = 6.5 and 8 + 32 × 0.15625 = 13;
		// for the Vector4, w falls to 16 − 2.5 = 13.5.
		Vector2 v2 = InterpHelpers.Smerp(new Vector2(4f, 8f), new Vector2(20f, 40f), 0.25f);
		Assert.Equal(6.5f, v2.x, 5);
		Assert.Equal(13f, v2.y, 5);
		Vector4 v4 = InterpHelpers.Smerp(new Vector4(0f, 0f, 0f, 16f), new Vector4(16f, 32f, 64f, 0f), 0.25f);
		Assert.Equal(new[] { 2.5f, 5f, 10f, 13.5f }, new[] { v4.x, v4.y, v4.z, v4.w });
	}

	// Job 15

	[Fact]
	public void FindAnimationStateGivesTheNamedState() {
		Animation door = new GameObject("Door").AddComponent<Animation>();
		AnimationClip clip = new AnimationClip();
		door.AddClip(new AnimationClip(), "Close");
		door.AddClip(clip, "Open");

		AnimationState state = AnimationHelpers.FindAnimationState(door, "Open", true);

		Assert.Equal("Open", state.name);
		Assert.Same(clip, state.clip);
		// A found state logs nothing, even with the warning flag set.
		Assert.Equal("", Console.ToString());
	}

	[Fact]
	public void FindAnimationStateIsNullForAMissingNameOrComponent() {
		Animation door = new GameObject("Door").AddComponent<Animation>();
		door.AddClip(new AnimationClip(), "Open");

		Assert.Null(AnimationHelpers.FindAnimationState(door, "Missing"));
		// Without the flag, or with it false, a missing name gives null silently; only true logs
		// the warning.
		Assert.Null(AnimationHelpers.FindAnimationState(door, "Missing", false));
		Assert.Equal("", Console.ToString());
		Assert.Null(AnimationHelpers.FindAnimationState(door, "Missing", true));
		Assert.Contains("Warning: Unable to link to AnimationState with AnimStateName: (Missing) for GO Door", Console.ToString());

		Assert.Null(AnimationHelpers.FindAnimationState(null, "Open", true));
		// The null-component warning has to be the last thing logged, ending in a newline.
		Assert.EndsWith("Warning: Invalid Animation component passed for FindAnimationState, AnimStateName (Open)" + System.Environment.NewLine, Console.ToString());
	}
}
