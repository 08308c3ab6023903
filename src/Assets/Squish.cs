/*
 * Each frame, casts a 0.5-radius sphere up to 1.75 units along each of the six local axes. For
 * each axis it eases one bone toward an offset that grows as the hit gets closer, so the mesh
 * dents against nearby surfaces and relaxes back to zero when clear. The backward cast also sets
 * OnGround, which snaps the bones out on landing. That flag lets vertical speed stretch the bones
 * while airborne and enables the Sneak pose when grounded. Vertical speed also scrolls the texture
 * offsets of the first material.
 */
using UnityEngine;

public class Squish : MonoBehaviour
{
    /// <summary>
    /// Scales the per-second lerp factor; once ChangeSpeed * deltaTime reaches 1, Mathf.Lerp clamps
    /// it and the bones jump straight to their target.
    /// </summary>
    public float ChangeSpeed;
    /// <summary>
    /// Needs at least six entries: 0 back, 1 forward, 2 right, 3 left, 4 up and 5 down, matching
    /// the casts below.
    /// </summary>
    public Transform[] Bones;
    /// <summary>
    /// Latched so the landing snap runs once per touchdown rather than on every grounded frame.
    /// </summary>
    bool OnGround;
    public LayerMask LM;

    void Update()
    {
        RaycastHit H;
        if(Physics.SphereCast(transform.position,0.5f,-transform.forward,out H,1.75f,LM))
        {
            // The offset is (1.75 - distance) / 1.75, so a hit at 0.5 gives 0.714 and one at the
            // full 1.75 gives 0.
            Bones[0].transform.localPosition = new Vector3(0,0,Mathf.Lerp(Bones[0].transform.localPosition.z,(1.75f - H.distance) / 1.75f,ChangeSpeed * Time.deltaTime));
        }
        else
        {
            Bones[0].transform.localPosition = Vector3.Lerp(Bones[0].transform.localPosition,Vector3.zero,ChangeSpeed * Time.deltaTime);
        }
        // H still holds the backward cast here. On a miss its collider is null, so only a hit
        // closer than 1.1 counts as ground.
        if(H.distance < 1.1f && H.collider != null)
        {
            if(!OnGround)
            {
                OnGround = true;
                Bones[1].transform.localPosition = new Vector3(0,0,-1);
                Bones[2].transform.localPosition = new Vector3(1.2857143f,0,0);
                Bones[3].transform.localPosition = new Vector3(-1.2857143f,0,0);
                Bones[4].transform.localPosition = new Vector3(0,1.2857143f,0);
                Bones[5].transform.localPosition = new Vector3(0,-1.2857143f,0);
            }
        }
        else
        {
            OnGround = false;
        }

        if(Physics.SphereCast(transform.position,0.5f,transform.forward,out H,1.75f,LM))
        {
            // This sign is the opposite of the backward bone's, and the same rule holds for every
            // pair: each bone is pushed away from the surface it meets.
            Bones[1].transform.localPosition = new Vector3(0,0,Mathf.Lerp(Bones[1].transform.localPosition.z,-((1.75f - H.distance) / 1.75f),ChangeSpeed * Time.deltaTime));
        }
        else
        {
            Bones[1].transform.localPosition = Vector3.Lerp(Bones[1].transform.localPosition,Vector3.zero,ChangeSpeed * Time.deltaTime);
        }

        if(Physics.SphereCast(transform.position,0.5f,transform.right,out H,1.75f,LM))
        {
            Bones[2].transform.localPosition = new Vector3(Mathf.Lerp(Bones[2].transform.localPosition.x,-((1.75f - H.distance) / 1.75f),ChangeSpeed * Time.deltaTime),0,0);
        }
        else
        {
            Bones[2].transform.localPosition = Vector3.Lerp(Bones[2].transform.localPosition,Vector3.zero,ChangeSpeed * Time.deltaTime);
        }

        if(Physics.SphereCast(transform.position,0.5f,-transform.right,out H,1.75f,LM))
        {
            Bones[3].transform.localPosition = new Vector3(Mathf.Lerp(Bones[3].transform.localPosition.x,((1.75f - H.distance) / 1.75f),ChangeSpeed * Time.deltaTime),0,0);
        }
        else
        {
            Bones[3].transform.localPosition = Vector3.Lerp(Bones[3].transform.localPosition,Vector3.zero,ChangeSpeed * Time.deltaTime);
        }

        if(Physics.SphereCast(transform.position,0.5f,transform.up,out H,1.75f,LM))
        {
            Bones[4].transform.localPosition = new Vector3(0,Mathf.Lerp(Bones[4].transform.localPosition.y,-((1.75f - H.distance) / 1.75f),ChangeSpeed * Time.deltaTime),0);
        }
        else
        {
            Bones[4].transform.localPosition = Vector3.Lerp(Bones[4].transform.localPosition,Vector3.zero,ChangeSpeed * Time.deltaTime);
        }

        if(Physics.SphereCast(transform.position,0.5f,-transform.up,out H,1.75f,LM))
        {
            Bones[5].transform.localPosition = new Vector3(0,Mathf.Lerp(Bones[5].transform.localPosition.y,(1.75f - H.distance) / 1.75f,ChangeSpeed * Time.deltaTime),0);
        }
        else
        {
            Bones[5].transform.localPosition = Vector3.Lerp(Bones[5].transform.localPosition,Vector3.zero,ChangeSpeed * Time.deltaTime);
        }
        Vector3 V = GetComponent<Rigidbody>().velocity;
        if(!OnGround)
        {
            // For the airborne stretch, a V.y of -7.5 gives 1.1 on bones 0 and 1 and 0.906 on
            // bones 2 to 5. The 1.2 limit is reached at a vertical speed of 15 and the 0.9 limit
            // at 8.
            Bones[0].transform.localScale = new Vector3(1,Mathf.Clamp((Mathf.Abs(V.y / 75f)) + 1f,1,1.2f),1);
            Bones[1].transform.localScale = new Vector3(1,Mathf.Clamp((Mathf.Abs(V.y / 75f)) + 1f,1,1.2f),1);
            Bones[2].transform.localScale = new Vector3(1,Mathf.Clamp(-(Mathf.Abs(V.y / 80f) + 1f) + 2,0.9f,1),1);
            Bones[3].transform.localScale = new Vector3(1,Mathf.Clamp(-(Mathf.Abs(V.y / 80f) + 1f) + 2,0.9f,1),1);
            Bones[4].transform.localScale = new Vector3(1,Mathf.Clamp(-(Mathf.Abs(V.y / 80f) + 1f) + 2,0.9f,1),1);
            Bones[5].transform.localScale = new Vector3(1,Mathf.Clamp(-(Mathf.Abs(V.y / 80f) + 1f) + 2,0.9f,1),1);
        }
        else
        {
            Bones[0].transform.localScale = Vector3.one;
            Bones[1].transform.localScale = Vector3.one;
            Bones[2].transform.localScale = Vector3.one;
            Bones[3].transform.localScale = Vector3.one;
            Bones[4].transform.localScale = Vector3.one;
            Bones[5].transform.localScale = Vector3.one;
            // This runs after the cast lerps, so each Sneak target lerps on from this frame's cast
            // result at double speed. Bone 1 moves toward -0.714, bones 2 and 4 toward 0.286, and
            // bones 3 and 5 toward -0.286.
            if(Input.GetButton("Sneak") == true)
            {
                Bones[1].transform.localPosition = new Vector3(0,0,Mathf.Lerp(Bones[1].transform.localPosition.z,-((1.75f - 0.5f) / 1.75f),ChangeSpeed * 2 * Time.deltaTime));
                Bones[2].transform.localPosition = new Vector3(Mathf.Lerp(Bones[2].transform.localPosition.x,((1.75f - 1.25f) / 1.75f),ChangeSpeed * 2 * Time.deltaTime),0,0);
                Bones[3].transform.localPosition = new Vector3(Mathf.Lerp(Bones[3].transform.localPosition.x,-((1.75f - 1.25f) / 1.75f),ChangeSpeed * 2 * Time.deltaTime),0,0);
                Bones[4].transform.localPosition = new Vector3(0,Mathf.Lerp(Bones[4].transform.localPosition.y,((1.75f - 1.25f) / 1.75f),ChangeSpeed * 2 * Time.deltaTime),0);
                Bones[5].transform.localPosition = new Vector3(0,Mathf.Lerp(Bones[5].transform.localPosition.y,-((1.75f - 1.25f) / 1.75f),ChangeSpeed * 2 * Time.deltaTime),0);
            }
        }

        // The vertical offset is 0.26 - V.y / 800, clamped to 0.21..0.31, so it saturates at a
        // vertical speed of 40 either way; a V.y of -16 gives 0.28.
        GetComponentInChildren<SkinnedMeshRenderer>().materials[0].SetTextureOffset(
                    "_BaseColorMap", new Vector2(0.14f, Mathf.Clamp((-V.y / 800) + 0.26f,0.21f,0.31f)));
        GetComponentInChildren<SkinnedMeshRenderer>().materials[0].SetTextureOffset(
                    "_EmissiveColorMap", new Vector2(0.14f, Mathf.Clamp((-V.y / 800) + 0.26f,0.21f,0.31f)));
    }
}
