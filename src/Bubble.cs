/*
 * Moves a physics sphere that can be shown at a position and hidden far away. Its mirror vector
 * scales where it is placed and every push it receives. A bubble with isMirror set reports each
 * collision impulse, scaled by its own mirror, to GameController.BubblePush together with
 * mirrorBubbleNum.
 */
using UnityEngine;

public class Bubble : MonoBehaviour
{
    public bool isMirror;
    public Vector3 mirror;
    public int mirrorBubbleNum;
    private Renderer myRenderer;
    private Rigidbody myRigidBody;
    private SphereCollider myCollider;

    private static Vector3 outOfTheWay = new Vector3(-999, -999, -999);

    void Awake()
    {
        this.myRenderer = this.GetComponent<Renderer>();
        this.myRigidBody = this.GetComponent<Rigidbody>();
        this.myCollider = this.GetComponent<SphereCollider>();

        // Widens the shared mesh bounds by 10 on each axis for culling, affecting every user of
        // the mesh.
        this.GetComponent<MeshFilter>().sharedMesh.bounds = new Bounds(this.GetComponent<MeshFilter>().sharedMesh.bounds.center, this.GetComponent<MeshFilter>().sharedMesh.bounds.size + new Vector3(10, 10, 10));
    }

    void Start()
    {
        this.enabled = false;
    }

    void Generate()
    {

    }

    void OnCollisionEnter(Collision c)
    {
        if (this.isMirror)
        {
            // For example, a mirror of (-1, 1, 1) turns an impulse of (2, 0, 3) into (-2, 0, 3).
            GameController.instance.BubblePush (this.mirrorBubbleNum, Vector3.Scale (c.impulse, this.mirror));
        }
    }

    public void TurnOn(Vector3 pos, float size)
    {
        this.myRenderer.enabled = true;
        // The collider is 80 percent of the given size.
        this.myCollider.radius = size * 0.8f;
        this.myRigidBody.isKinematic = false;
        this.transform.position = Vector3.Scale(pos, this.mirror);
    }

    public void TurnOff()
    {
        this.transform.position = Bubble.outOfTheWay;
        this.myRenderer.enabled = false;
        // Made kinematic so the hidden bubble stops reacting to physics.
        this.myRigidBody.isKinematic = true;
    }

    public void Push(Vector3 push)
    {
        // Applied as an instant impulse, scaled by this bubble's own mirror.
        this.myRigidBody.AddForce(Vector3.Scale (push, this.mirror), ForceMode.Impulse);
    }
}
