/*
 * Builds the objects every level shares and hands them out through public fields, so each scene
 * builder can wire its own parts to them. The constructor creates the camera, the water, the boat
 * with its children and then the manager object. The boat must exist before the manager object,
 * because the camera follow, the input and the manager all take the boat's transform. M and B
 * choose the manager and boat component types, so one constructor fills the common fields of every
 * level's own subclasses. Collectable reads collectPoint, so it needs a built instance; Guide is
 * static.
 */
using UnityEngine;

/// <summary>What every level has: the manager with its input and purchase gate, the boat with the
/// dinosaur, the water, the following camera, and the start and end overlays.</summary>
public class Level<M, B> where M : BaseSceneManager where B : BaseBoatController
{
    public M manager;
    public B boat;
    public UserInput input;
    public WaterTester water;
    public CameraController follow;
    /// <summary>
    /// A child of the boat at local (0, 1), so collected items aim at a point that travels with the
    /// boat.
    /// </summary>
    public Transform collectPoint;

    public Level(int number)
    {
        // Kit.MainCamera tags this camera MainCamera, and later Camera.main lookups, such as
        // Host.PointOf and Scene2's builder, go through that tag.
        var cam = Kit.MainCamera(0, 0, -10);
        follow = cam.gameObject.AddComponent<CameraController>();
        follow.clampPosX = 0;

        var waterGo = Kit.Obj("WaterPlane", null, 0, -1.5f);
        // On the Ignore Raycast layer, as Kit.Trigger puts its boxes, so default raycasts pass
        // over the water.
        waterGo.layer = LayerMask.NameToLayer("Ignore Raycast");
        water = waterGo.AddComponent<WaterTester>();
        var sea = Kit.Box(waterGo, 3000, 10, 20, true);
        // The 10-high box is lowered by 5, so its top face meets the plane's y: -1.5 - 5 ± 5 gives
        // -11.5 to -1.5, filling everything below the surface.
        sea.center = new Vector3(0, -5, 0);
        // A 1-high trigger strip at y -3, spanning -3.5 to -2.5 inside the sea box.
        Kit.Box(Kit.Obj("BottomPlane", null, 0, -3), 3000, 1, 20, true);

        // The boat starts at y -1; its sphere of radius 2.11 reaches down to -3.11, below the
        // water's top at -1.5 and into the bottom strip.
        var boatGo = Kit.Sprite("Boat", null, 0, -1).gameObject;
        var body = boatGo.AddComponent<Rigidbody>();
        body.mass = 0.1f;
        body.drag = 0.3f;
        body.angularDrag = 5;
        // Frozen z position and x, y rotation keep the boat in the level's plane, turning only
        // about z.
        body.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
        boatGo.AddComponent<SphereCollider>().radius = 2.11f;
        boatGo.AddComponent<FloatingNewObject>();
        boat = boatGo.AddComponent<B>();
        boat.enginePos = Kit.Obj("Engine", boatGo.transform, -1).transform;
        boat.collectionFXPos = Kit.Obj("CollectionFX", boatGo.transform, 0, 2).transform;
        boat.collectionFXSprite = new Sprite { name = "collection" };
        boat.waveFX = Kit.Add<ParticleSystem>("WaveFX", boatGo.transform, 0, -1);
        boat.smokeFX = Kit.Add<ParticleSystem>("SmokeFX", boatGo.transform, 0.5f, 2);
        collectPoint = Kit.Obj("CollectPoint", boatGo.transform, 0, 1).transform;
        var dino = Kit.Sprite("Player", boatGo.transform, 0, 1).gameObject;
        // The dinosaur is a boat child at local (0, 1), so it moves with the boat; its Animator
        // becomes the boat's player.
        boat.player = dino.AddComponent<Animator>();
        dino.AddComponent<PlayerStatus>();
        follow._target = boatGo.transform;

        // UserInput, the disabled MgrExp, a LineRenderer and the manager all share this one
        // object.
        var go = Kit.Obj("Manager");
        input = go.AddComponent<UserInput>();
        input.boat = boatGo.transform;
        go.AddComponent<MgrExp>().enabled = false;
        go.AddComponent<LineRenderer>();
        manager = go.AddComponent<M>();
        manager.playerTransform = boatGo.transform;
        // The chained assignment gives both fields the level number, e.g. 3 for Level 3.
        manager.sceneNumber = manager.expSceneNumber = number;
        manager.collectionFXSprite = new Sprite { name = "touched" };
        manager.m_water = water;
        // z -5 puts the overlays between the camera at z -10 and the level objects at z 0.
        manager.start = Kit.Sprite("StartCover", null, 0, 0, -5).transform;
        manager.cubeWall = Kit.Box(Kit.Obj("CubeWall", null, -30), 2, 40, 20).transform;
        manager.rightBtn = Kit.Sprite("RightButton", null, 8, -4, -5);
        // Alpha 0, so the button starts invisible.
        manager.rightBtn.color = new Color(1, 1, 1, 0);
        var end = Kit.Obj("End", null, 0, 0, -5);
        Kit.Sprite("EndOverlay", end.transform).color = new Color(0, 0, 0, 0);
        Kit.Sprite("EndMovie", end.transform).gameObject.AddComponent<Animator>();
        // The End group is deactivated after its children are built, so the overlay and movie stay
        // hidden until something activates it.
        end.SetActive(false);
        manager.end = end.transform;
    }

    /// <summary>A hidden finger guide, standing where its script asks the player to touch.</summary>
    public static GameObject Guide(string name, float x, float y, Transform parent = null)
    {
        var guide = Kit.Sprite(name, parent, x, y).gameObject;
        // While inactive, GameObject.Find in Host.PointOf does not find the guide, so a command
        // that names it fails until it is shown.
        guide.SetActive(false);
        return guide;
    }

    /// <summary>A coin on the water that the boat collects when it reaches it.</summary>
    public T Collectable<T>(string name, float x, bool touch) where T : BaseFloatingCollection
    {
        var go = Kit.Sprite(name, null, x, -1).gameObject;
        // Kinematic with a trigger box, so the boat's sphere overlaps it without pushing it.
        go.AddComponent<Rigidbody>().isKinematic = true;
        Kit.Box(go, 1, 1, 1, true);
        go.AddComponent<Animator>();
        var item = go.AddComponent<T>();
        item.collectionTarget = collectPoint;
        item.touchToCollect = touch;
        return item;
    }
}
