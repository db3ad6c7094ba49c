/*
 * Keeps a shadow mesh under its parent car: two downward rays on either side of the car set its
 * height and tilt, and a ray from the main camera hides it when something on the same layers
 * blocks the view. Its visibility is copied to the car's shadow_show, which controls the brake
 * light.
 */
using UnityEngine;
using System;

[System.Serializable]
public class CarShadow : MonoBehaviour
{
    private Vector3 org_pos;
    /// <summary>
    /// Raycasts here only hit layers 8 and 9.
    /// </summary>
    private int layerMask = 1 << 9 | 1 << 8;
    private GameObject GameCamera;
    private MeshRenderer mr;
    public Car mycar;

    public virtual void Start()
    {
        // The offset from the car, kept from the start so it can be reapplied in the car's rotated
        // frame.
        org_pos = transform.localPosition;
        GameCamera = GameObject.Find("Main_Camera");
        mr = (MeshRenderer)transform.GetComponent(typeof(MeshRenderer));
        mycar = (Car)transform.parent.GetComponent(typeof(Car));
    }

    public virtual void Update()
    {
        Quaternion target;
        Quaternion target1 = default(Quaternion);
        Quaternion target2 = default(Quaternion);
        RaycastHit hit;
        float y1 = 0;
        float y2 = 0;
        bool ch1 = false;
        bool ch2 = false;

        // Casts from 1 above the car, 0.6 to one side, straight down for up to 10 units.
        if (Physics.Raycast(transform.parent.position + 0.6f * transform.parent.right + Vector3.up, -Vector3.up, out hit, 10, layerMask)) // 1 << 8 | 1 << 9
        {
            y1 = hit.point.y;
            target1 = Quaternion.LookRotation(hit.normal, -transform.parent.forward);
            ch1 = true;
        }

        if (Physics.Raycast(transform.parent.position - 0.6f * transform.parent.right + Vector3.up, -Vector3.up, out hit, 10, layerMask))
        {
            y2 = hit.point.y;
            target2 = Quaternion.LookRotation(hit.normal, -transform.parent.forward);
            ch2 = true;
        }

        // The shadow moves only when both rays hit; otherwise it keeps its last pose.
        if (ch1 && ch2)
        {
            transform.position = transform.parent.position + transform.parent.TransformDirection(org_pos);
            Vector3 pos = transform.position;
            // The height is the mean of the two hit heights plus 0.03, which lifts it off the
            // ground.
            pos.y = 0.5f * (y1 + y2) + 0.03f;
            transform.position = pos;
            target = Quaternion.Lerp(target1, target2, 0.5f);
            // Blends halfway between the two surface orientations, then turns 20% of the way there
            // each frame.
            transform.rotation = Quaternion.Slerp(transform.rotation, target, 0.2f);
        }

        //자동차와 카메라 사이에 장애물이 있는지 확인

        if (GameCamera != null)
        {
            Vector3 dir = transform.position - GameCamera.transform.position;
            float mag = dir.magnitude;

            // The ray stops 0.5 short of the shadow, so the ground under it does not count as a
            // blocker.
            if (mag > 0.5f)
            {
                //장애물을 확인하여 장애물이 있으면 끈다.
                if (Physics.Raycast(GameCamera.transform.position, dir, mag - 0.5f, layerMask))
                {
                    mr.enabled = false;
                    mycar.shadow_show = false;
                }
                else
                {
                    mr.enabled = true;
                    mycar.shadow_show = true;
                }
            }
        }
    }

    public virtual void OnGUI()
    {
    }

    public virtual void Main()
    {
    }
}
