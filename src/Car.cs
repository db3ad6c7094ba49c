/*
 * Simulates a car on Unity wheel colliders, with engine, surface and crash audio and dust or smoke
 * particles. Start builds one wheel collider per front and rear wheel transform, raises the center
 * of mass and adds audio sources, with the extra sources only on the player car. Each physics step
 * converts velocity to local space and runs UpdateWheel (per-surface friction), then drag,
 * throttle, steering and UpdateSound in that order; callers drive the car through throttle, steer,
 * handbrake and stop. Update keeps audio in step with pause and rights a car left on its side.
 * Main must allocate the wheels array before Start runs, and slots 0 to 3 must exist.
 */
using UnityEngine;
using System;


[System.Serializable]
public class Car : MonoBehaviour
{
    public bool Enabled = true;
    public bool PlayerCar = false;
    public GameControl GCtrl;
    /// <summary>
    /// Raw input target; ApplyThrottle never uses it directly but eases real_throttle toward it.
    /// </summary>
    public float throttle;
    public float real_throttle;
    public float steer;
    public bool handbrake;
    /// <summary>
    /// While false, holding the handbrake below 0.5 speed switches the car into reverse; callers
    /// set it.
    /// </summary>
    public bool stop = true;
    public bool reset = false;
    
    public int Drivetype; // 0: rear wheel drive 1: front wheel drive 2: 4wd
    public float TopSpeed = 20; // max speed when throttle = 1
    public float Acceleration = 400; // max motor torque when TopSpeed not achieved
    public float SpeedMultiply = 1;
    public float BrakeTorque = 100; // brake torque
    public float TireFriction = 1.0f;
    public float wheelRadius = 0.4f;
    public float suspensionRange = 0.1f;
    public float suspensionLower = 0.05f;
    public float suspensionDamper = 50.0f;
    public float suspensionSpringFront = 18500.0f;
    public float suspensionSpringRear = 9000.0f;
    public float maxsteer = 30.0f;
    public Vector3 relativeVelocity;
    public Vector3 rigidbody_pos = Vector3.zero;
    public Vector3 rigidbody_vel = Vector3.zero;
    public int kmh;
    public Vector3 dragMultiplier = new Vector3(2.0f,5.0f,1.0f);
    public Transform centerOfMass;
    public Transform[] frontWheels;
    public Transform[] rearWheels;
    /// <summary>
    /// Front wheels fill the first slots and rear wheels the rest; ApplySteering treats slots 0 and
    /// 1 as the steering pair, and UpdateWheel compares slots 0 to 3.
    /// </summary>
    private Wheel[] wheels;
    public Transform brakelight;
    public Transform carbody;
    /// <summary>
    /// One curve reused as scratch: WheelFrictionCurve is a struct, so each assignment to a
    /// collider copies its current values, and stiffness must be set right before each assignment.
    /// </summary>
    private WheelFrictionCurve wfc;
    private bool reverse = false;
    private float currentsteer;
    private float torq;
    public bool airborne = false;
    private float avgrpm;
    private float avgslipS;
    public int surf_i = 0;
    private float pitch = 0.3f;
    /// <summary>
    /// Seconds a car must stay tilted before FlipCar rights it; resetTimer accumulates that time in
    /// Update.
    /// </summary>
    private float resetTime = 5.0f;
    private float resetTimer;
    public AudioClip LowClip;
    public float LVolume = 1f;
    public float LPitch = 2f;
    private AudioSource LAudio;
    public AudioClip HighClip;
    public float HVolume = 1f;
    public float HPitch = 0.7f;
    private AudioSource HAudio;
    public AudioClip CrashClip;
    private AudioSource CAudio;
    public float SVolume = 1f;
    private AudioSource SAudio;
    public float GVolume = 1f;
    private AudioSource GAudio;
    public ParticleSystem pDust;
    public ParticleSystem pSmoke;
    public Vector3 HoodCam = Vector3.up;
    public Vector3 ThirdCam = new Vector3(0,1.2f,5);
    public bool shadow_show = false;

    
    public virtual void Awake() 
	{
        if (!Enabled) return;
    }

    public virtual void Start () 
	{
        if (!Enabled) return;
        
        // Requires child objects named dust and smoke; the dust material takes its texture from
        // the current track.
        pDust = (ParticleSystem)transform.Find("dust").GetComponent(typeof(ParticleSystem));
        pSmoke = (ParticleSystem)transform.Find("smoke").GetComponent(typeof(ParticleSystem));
        pDust.renderer.material.mainTexture = GCtrl.mytrack.DustTex;
        pDust.enableEmission = false;
        pSmoke.enableEmission = false;
        
        // Order matters: wheels must already be allocated, and the colliders must exist before the
        // first FixedUpdate reads them.
        SetupWheelColliders();
        SetupCenterOfMass();
		

		HAudio = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
		HAudio.rolloffMode = AudioRolloffMode.Linear;
		
		HAudio.maxDistance = 60;
		HAudio.loop = true;
		HAudio.playOnAwake = false;
		HAudio.clip = HighClip;
		HAudio.volume = 0;
		// The high engine source exists on every car and starts silent; UpdateSound raises its
		// volume, and Update uses its playing state to detect pause changes.
		HAudio.Play();

        if (PlayerCar)
        {
            // Only the player car gets the crash, low engine and two surface sources, so every
            // later access to them is guarded by PlayerCar.
            CAudio = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
            CAudio.rolloffMode = AudioRolloffMode.Linear;

            CAudio.maxDistance = 60;
            CAudio.loop = false;
            CAudio.playOnAwake = false;
            CAudio.clip = CrashClip;
            CAudio.volume = 0;

            LAudio = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
            LAudio.rolloffMode = AudioRolloffMode.Linear;

            LAudio.maxDistance = 60;
            LAudio.loop = true;
            LAudio.playOnAwake = false;
            LAudio.clip = LowClip;
            LAudio.volume = 0;

            SAudio = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
            SAudio.rolloffMode = AudioRolloffMode.Linear;

            SAudio.maxDistance = 60;
            SAudio.loop = true;
            SAudio.playOnAwake = false;
            // Both surface sources start with entry 0 of the surface table; UpdateWheel swaps
            // their clips when all wheels change surface.
            SAudio.clip = GCtrl.Surf[0].S;
            SAudio.volume = 0;

            GAudio = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
            GAudio.rolloffMode = AudioRolloffMode.Linear;

            GAudio.maxDistance = 60;
            GAudio.loop = true;
            GAudio.playOnAwake = false;
            GAudio.clip = GCtrl.Surf[0].G;
            GAudio.volume = 0;

            LAudio.Play();
            SAudio.Play();
            GAudio.Play();

            pDust.Play(true);
            pSmoke.Play(true);
        }
        else
        {
            pDust.Stop(true);
            pSmoke.Stop(true);
        }
    }

    public virtual void OnCollisionEnter(Collision collision)
    {
        if (!PlayerCar || collision.contacts.Length == 0) return;
        // Impact speed along the first contact normal, scaled by 0.2: a 10 m/s head-on hit gives
        // 2, and a 0.5 m/s bump gives exactly the 0.1 threshold.
        float volume = Vector3.Dot(collision.contacts[0].normal, collision.relativeVelocity) * 0.2f;

        // A crash sound that is already playing is not restarted, so a cluster of contacts
        // produces one sound.
        if (volume > 0.1f && !CAudio.isPlaying)
        {
            CAudio.volume = volume * GCtrl.volume_sfx;
            CAudio.Play();
        }
    }
    
    public virtual void Update ()
    {
        if (!Enabled) return;
        // Only HAudio's playing state is checked, so the player's other sources are paused and
        // resumed together with it.
        if (GCtrl.GameState == GameControl.GameStates.pause)
        {
            if (HAudio.isPlaying)
            {
                HAudio.Pause();
                if (PlayerCar)
                {
                    LAudio.Pause();
                    SAudio.Pause();
                    GAudio.Pause();
                }
            }
        }
        else
        {
            if (!HAudio.isPlaying)
            {
                HAudio.Play();
                if (PlayerCar)
                {
                    LAudio.Play();
                    SAudio.Play();
                    GAudio.Play();
                }
            }
        }


        // Velocity estimated each frame from the change in position, separate from the rigidbody;
        // for example, 0.2 units over 0.02 s gives 10 per second.
        rigidbody_vel = (transform.position - rigidbody_pos) / Time.deltaTime;
        rigidbody_pos = transform.position;
        Check_If_Car_Is_Flipped();
    }
    
    public virtual void FixedUpdate()
    {
        if (!Enabled) return;

        // Local-space velocity: z is the forward speed used by ApplyThrottle, while the magnitude
        // feeds grip, drag and sounds.
        relativeVelocity = transform.InverseTransformDirection(rigidbody.velocity);

        // Meters per second times 3.6 gives km/h, truncated toward zero.
        kmh = (int)(relativeVelocity.magnitude * 3.6f);
        UpdateWheel(relativeVelocity);
        UpdateDrag(relativeVelocity);
        ApplyThrottle(relativeVelocity);
        ApplySteering(relativeVelocity);
        // Damps yaw spin around the car's up axis, with a gain that shrinks as steering grows: at
        // steer 0 it is 6 times the mass, at steer 20 it is 2 times the mass, and at 30 it reaches
        // zero.
        rigidbody.AddTorque(-Vector3.Project(rigidbody.angularVelocity, transform.up) * rigidbody.mass * 0.2f * (30-Mathf.Abs(steer)));
        UpdateSound(relativeVelocity);

        // The particle choice follows surf_i, the surface that all four wheels last agreed on.
        if (PlayerCar)
        {
            if (surf_i == (int)EnumSurf.Tarmac)
            {
                // avgslipS was refreshed by UpdateSound earlier in this same step.
                if (avgslipS > 8) pSmoke.enableEmission = true;
                else pSmoke.enableEmission = false;

                pDust.enableEmission = false;
            }
            else if (surf_i == (int)EnumSurf.Dirt || surf_i == (int)EnumSurf.Grass)
            {
                // Dust stops while the car is airborne, that is, when no wheel carries load.
                pDust.enableEmission = !airborne;
                pSmoke.enableEmission = false;
            }
            else
            {
                pDust.enableEmission = false;
                pSmoke.enableEmission = false;
            }
        }
    }

    /// <summary>
    /// Writes into wheels by a running index, so the array must hold at least frontWheels plus
    /// rearWheels entries; each collider's center is lowered to suspensionLower on y.
    /// </summary>
    public virtual void SetupWheelColliders()
    {
        int i = 0;
        
        foreach (Transform wheel in frontWheels)
        {
            wheels[i] = SetupWheel(wheel, true);
            Vector3 center = wheels[i].collider.center;
            center.y = suspensionLower;
            wheels[i].collider.center = center;
            i++;
        }

        foreach (Transform wheel in rearWheels)
        {
            wheels[i] = SetupWheel(wheel, false);
            Vector3 center = wheels[i].collider.center;
            center.y = suspensionLower;
            wheels[i].collider.center = center;
            i++;
        }
    }

    /// <summary>
    /// Builds a flat curve with value 4000 at slip 1 and slip 2; after this, UpdateWheel only
    /// rescales it through stiffness each step.
    /// </summary>
    public virtual void SetupWheelFrictionCurve()
    {
        wfc = new WheelFrictionCurve();
        wfc.extremumSlip = 1.0f;
        wfc.extremumValue = 4000.0f;
        wfc.asymptoteSlip = 2.0f;
        wfc.asymptoteValue = 4000.0f;
        wfc.stiffness = 1.0f;
    }

    /// <summary>
    /// Creates a child GameObject at the wheel's pose that holds the WheelCollider, keeping the
    /// visual wheel and the physics wheel separate; the returned Wheel links both.
    /// </summary>
    public virtual Wheel SetupWheel(Transform wheelTransform, bool isFrontWheel)
    {
        //게임오브젝트 colliderGameObject 생성
        GameObject colliderGameObject = new GameObject(wheelTransform.name + " Collider");
        colliderGameObject.transform.position = wheelTransform.position;
        colliderGameObject.transform.parent = transform;
        colliderGameObject.transform.rotation = wheelTransform.rotation;
        // This just make sure the collider is fairly within the wheel(so you won't see it spinning like SUCK)
        if (colliderGameObject.transform.localPosition.x >= 0)
            colliderGameObject.transform.localPosition = new Vector3(colliderGameObject.transform.localPosition.x - 0.1f, colliderGameObject.transform.localPosition.y, colliderGameObject.transform.localPosition.z);
        else if (colliderGameObject.transform.localPosition.x <= 0)
            colliderGameObject.transform.localPosition = new Vector3(colliderGameObject.transform.localPosition.x + 0.1f, colliderGameObject.transform.localPosition.y, colliderGameObject.transform.localPosition.z);


        //colliderGameObject에 wheelCollider를 추가
        WheelCollider wheelCollider = colliderGameObject.AddComponent(typeof(WheelCollider)) as WheelCollider;
        // suspensionRange is the travel; UpdateWheel also reports it as susPosition while the
        // wheel is off the ground.
        wheelCollider.suspensionDistance = suspensionRange;
        // 서스펜션 조정
        JointSpring spring = wheelCollider.suspensionSpring;
        if (isFrontWheel)
            spring.spring = suspensionSpringFront;
        else
            spring.spring = suspensionSpringRear;

        spring.damper = suspensionDamper;
        wheelCollider.suspensionSpring = spring;


        //wheelCollider로 Wheel 생성
        Wheel wheel = new Wheel();
        wheel.collider = wheelCollider;

        // friction set up
        SetupWheelFrictionCurve();
        wheelCollider.sidewaysFriction = wfc;
        wheelCollider.forwardFriction = wfc;

        // hook up graphic wheel to collider
        wheel.brakeGraphic = wheelTransform;
        // Index 0 of GetComponentsInChildren is the wheel transform itself, so index 1 is its
        // first descendant transform, which must exist and is the part UpdateWheel spins.
        wheel.tireGraphic = (Transform)wheelTransform.GetComponentsInChildren(typeof(Transform))[1];

        wheel.collider.radius = wheelRadius;

        // Front wheels always steer; Drivetype 0 drives only the rear, 1 only the front, and any
        // other value drives all wheels.
        if (isFrontWheel)
        {
            wheel.steerWheel = true;

            if (Drivetype == 0)
                wheel.driveWheel = false;
            else
                wheel.driveWheel = true;
        }
        else
        {
            if (Drivetype == 1)
                wheel.driveWheel = false;
            else
                wheel.driveWheel = true;
        }

        return wheel;
    }

    /// <summary>
    /// Moves the marker transform itself up by 0.05, so each call raises it again, then copies its
    /// local position to the rigidbody; without a marker the rigidbody keeps its own center.
    /// </summary>
    public virtual void SetupCenterOfMass()
    {
        if (centerOfMass != null)
        {
            Vector3 com = centerOfMass.localPosition;
            com.y = com.y + 0.05f;
            centerOfMass.localPosition = com;
            rigidbody.centerOfMass = centerOfMass.localPosition;
        }
    }
    
    public virtual void Check_If_Car_Is_Flipped()
    {
        // A local z euler angle between 80 and 280 degrees counts as on its side or upside down;
        // any frame outside that range resets the timer, so the 5 s must be continuous.
        if (transform.localEulerAngles.z > 80 && transform.localEulerAngles.z < 280)
        {
            resetTimer = resetTimer + Time.deltaTime;
        }
        else
        {
            resetTimer = 0;
        }

        if (resetTimer > resetTime)
        {
            FlipCar();
        }
    }

    public virtual void FlipCar()
    {
        // LookRotation with only a forward vector keeps the heading but uses world up, which
        // removes roll; the car is then lifted 0.5 and all motion is cleared.
        transform.rotation = Quaternion.LookRotation(transform.forward);
        transform.position = transform.position + Vector3.up * 0.5f;
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
        resetTimer = 0;
    }

    
    public virtual void UpdateWheel(Vector3 relativeVelocity)
    {
        float total = 0;
        foreach(var wh in wheels)
        {
            var c=wh.collider;
            WheelHit hit;
            if (c.GetGroundHit(out hit))
            {
                // The surface is chosen by the name of the ground collider's physics material;
                // unknown names fall back to entry 0.
                if (hit.collider.sharedMaterial.name == "Tarmac")
                    wh.surf = (int)EnumSurf.Tarmac;
                else if (hit.collider.sharedMaterial.name == "Dirt")
                    wh.surf = (int)EnumSurf.Dirt;
                else if (hit.collider.sharedMaterial.name == "Grass")
                    wh.surf = (int)EnumSurf.Grass;
                else
                    wh.surf = 0;

                wh.groundforce = hit.force;
                wh.slipF = Mathf.Abs(hit.forwardSlip);
                wh.slipS = Mathf.Abs(hit.sidewaysSlip);   
                // Derived from the contact point in the collider's local space, offset by radius
                // and suspensionLower; the higher the contact sits, the smaller the value.
                wh.susPosition = suspensionLower - wh.collider.radius - c.transform.InverseTransformPoint(hit.point).y;
            }
            else
            {
                wh.groundforce = 0;
                wh.slipF = 0;
                wh.slipS = 0;
                wh.susPosition = suspensionRange;
            }
            
            // Below half the travel the spring becomes 2.5 times stiffer, so front 18500 becomes
            // 46250; otherwise the base rate is restored every step.
            if(wh.susPosition<suspensionRange * 0.5f)
            {
                if (wh.steerWheel)
                {
                    JointSpring spring = wh.collider.suspensionSpring;
                    spring.spring = suspensionSpringFront * 2.5f;
                    wh.collider.suspensionSpring = spring;
                }
                else
                {
                    JointSpring spring = wh.collider.suspensionSpring;
                    spring.spring = suspensionSpringRear * 2.5f;
                    wh.collider.suspensionSpring = spring;
                }
            }
            else
            {
                if (wh.steerWheel)
                {
                    JointSpring spring = wh.collider.suspensionSpring;
                    spring.spring = suspensionSpringFront;
                    wh.collider.suspensionSpring = spring;
                }
                else
                {
                    JointSpring spring = wh.collider.suspensionSpring;
                    spring.spring = suspensionSpringRear;
                    wh.collider.suspensionSpring = spring;
                }
            }



            // The graphic drops by susPosition relative to suspensionLower, so a wheel in the air
            // hangs at suspensionLower minus suspensionRange.
            wh.brakeGraphic.localPosition = new Vector3(0, suspensionLower - wh.susPosition, 0);
            if (wh.steerWheel)
            {
                // The steering angle is shown on the parent of the brake graphic, which leaves the
                // brake graphic itself free for the vertical offset.
                Vector3 angles = wh.brakeGraphic.parent.localEulerAngles;
                angles.y = wh.collider.steerAngle;
                wh.brakeGraphic.parent.localEulerAngles = angles;
            }
            // rpm / 60 is revolutions per second; for example, 600 rpm over a 0.02 s step turns
            // the tire 72 degrees.
            wh.tireGraphic.Rotate(Vector3.right * (wh.collider.rpm / 60) * Time.fixedDeltaTime * 360);
            total += wh.groundforce;
        }
        // Divides by 4 whatever the wheel count, giving the average load for a four-wheel car;
        // zero means no wheel touches the ground.
        total /= 4;

        if (total == 0)
            airborne = true;
        else
            airborne = false;

        // The surface, and with it the player's surface sounds, changes only when wheels 0 to 3
        // all agree, so a car straddling two surfaces keeps the previous one.
        if (wheels[0].surf == wheels[1].surf && wheels[0].surf == wheels[2].surf && wheels[0].surf == wheels[3].surf)
        {
            if (surf_i != wheels[0].surf)
            {
                surf_i = wheels[0].surf;
                if (PlayerCar)
                {
                    SAudio.clip = GCtrl.Surf[surf_i].S;
                    GAudio.clip = GCtrl.Surf[surf_i].G;

                    SAudio.Play();
                    GAudio.Play();
                }
            }
        }
        foreach(var w in wheels)
        {
            if (w.groundforce == 0)
            {
                // Unloaded wheels get zero stiffness, so they give no grip until they touch the
                // ground again.
                wfc.stiffness = 0;
                w.collider.sidewaysFriction = wfc;
                w.collider.forwardFriction = wfc;
            }
            else
            {
                // Speed grip falls linearly from 1 at SpeedStart to SpeedValue at SpeedEnd and is
                // clamped between those values; with SpeedStart 10, SpeedEnd 30 and SpeedValue
                // 0.6, a speed of 20 m/s gives 1 - 0.5 × 0.4 = 0.8.
                float grip = Mathf.Clamp(1 - (relativeVelocity.magnitude - GCtrl.Surf[w.surf].SpeedStart) / (GCtrl.Surf[w.surf].SpeedEnd - GCtrl.Surf[w.surf].SpeedStart) * (1 - GCtrl.Surf[w.surf].SpeedValue), GCtrl.Surf[w.surf].SpeedValue, 1);

                // The load share is this wheel's force over the average, clamped to 0.5–1.2, so a
                // wheel carrying double the average still gets only 1.2.
                grip = grip * TireFriction * Mathf.Clamp((w.groundforce / total), 0.5f, 1.2f);

                if (!handbrake)
                {
                    // The slip factor uses the same linear falloff from SlipStart to SlipEnd down
                    // to SlipValue, with sideways slip for sideways friction and forward slip for
                    // forward friction.
                    wfc.stiffness = GCtrl.Surf[w.surf].MultiplyS * grip * Mathf.Clamp(1 - (w.slipS - GCtrl.Surf[w.surf].SlipStart) / (GCtrl.Surf[w.surf].SlipEnd - GCtrl.Surf[w.surf].SlipStart) * (1 - GCtrl.Surf[w.surf].SlipValue), GCtrl.Surf[w.surf].SlipValue, 1);
                    w.collider.sidewaysFriction = wfc;

                    wfc.stiffness = GCtrl.Surf[w.surf].MultiplyF * grip * Mathf.Clamp(1 - (w.slipF - GCtrl.Surf[w.surf].SlipStart) / (GCtrl.Surf[w.surf].SlipEnd - GCtrl.Surf[w.surf].SlipStart) * (1 - GCtrl.Surf[w.surf].SlipValue), GCtrl.Surf[w.surf].SlipValue, 1);
                    w.collider.forwardFriction = wfc;
                }
                else
                {
                    // With the handbrake on, the mean of MultiplyF and MultiplyS replaces the
                    // separate multipliers for both directions.
                    wfc.stiffness = 0.5f * (GCtrl.Surf[w.surf].MultiplyF + GCtrl.Surf[w.surf].MultiplyS) * grip * Mathf.Clamp(1 - (w.slipS - GCtrl.Surf[w.surf].SlipStart) / (GCtrl.Surf[w.surf].SlipEnd - GCtrl.Surf[w.surf].SlipStart) * (1 - GCtrl.Surf[w.surf].SlipValue), GCtrl.Surf[w.surf].SlipValue, 1);
                    w.collider.sidewaysFriction = wfc;

                    wfc.stiffness = 0.5f * (GCtrl.Surf[w.surf].MultiplyF + GCtrl.Surf[w.surf].MultiplyS) * grip * Mathf.Clamp(1 - (w.slipF - GCtrl.Surf[w.surf].SlipStart) / (GCtrl.Surf[w.surf].SlipEnd - GCtrl.Surf[w.surf].SlipStart) * (1 - GCtrl.Surf[w.surf].SlipValue), GCtrl.Surf[w.surf].SlipValue, 1);
                    w.collider.forwardFriction = wfc;
                }

                // Surface resistance: a force against world velocity, scaled by the surface's
                // Brake and applied one wheel radius below the brake graphic, once for each loaded
                // wheel.
                rigidbody.AddForceAtPosition(-rigidbody.velocity * GCtrl.Surf[w.surf].Brake, w.brakeGraphic.position - Vector3.up * wheelRadius);
            }

        }
    }

    public virtual void UpdateDrag(Vector3 relativeVelocity)
    {
        // Pushes down and slightly back in proportion to speed: at 10 m/s that is 1000 down and
        // 300 against the car's forward direction.
        rigidbody.AddForce((0.3f * transform.forward + transform.up) * relativeVelocity.magnitude * -100);
    }

	public virtual void UpdateSound (Vector3 relativeVelocity) 
	{
        int i;
        avgrpm = 0;
        avgslipS = 0;

        foreach (Wheel w in wheels)
        {
            avgrpm += w.collider.rpm;
            avgslipS += w.slipS;
        }
        // The average of absolute rpm assumes four wheels, like the slip average below.
        avgrpm = Mathf.Abs(avgrpm * 0.25f);
        // Up to five times, the value is multiplied by 0.6 while it is above 180; for example,
        // 1000 becomes 600, 360, 216 and then 129.6, where it stops shrinking.
        for (i=0;i<5;i++)
            if (avgrpm>180)
                avgrpm*=0.6f;
        avgslipS = Mathf.Abs(avgslipS * 0.25f);


        // Pitch eases 20% per step toward rpm/100 plus a torque term, clamped to 0.3–2; with 129.6
        // rpm, torq 400, Acceleration 400 and TopSpeed 20 the target is 1.296 + 0.2 = 1.496.
        pitch = pitch + 0.2f * (Mathf.Clamp(avgrpm / 100 + (torq) / Acceleration / TopSpeed * 4, 0.3f, 2.0f) - pitch);
		HAudio.pitch = HPitch  * pitch;
		// The high source is silent at pitch 0.4 or below and at full volume from 0.8; the low
		// source takes the remainder.
		HAudio.volume = Mathf.Clamp((pitch - 0.4f) * 2.5f, 0, 1);

        if (PlayerCar)
        {
            LAudio.pitch = LPitch * pitch;
            LAudio.volume = 1 - HAudio.volume;
            LAudio.volume = LAudio.volume * (LVolume * GCtrl.volume_sfx);

            // Surface volume rises with average sideways slip plus a torque term that is zero at
            // full torque; for example, slip 5 at full torque gives 0.5 before the volume settings
            // apply.
            SAudio.volume = SVolume * GCtrl.volume_sfx * Mathf.Clamp((avgslipS / 10) + (torq / Acceleration) * 0.3f - 0.3f, 0, 1);
            GAudio.volume = GVolume * GCtrl.volume_sfx * Mathf.Clamp(relativeVelocity.magnitude/10, 0, 1);
		}

		// Scaled only here, after LAudio used the unscaled value, so the crossfade ignores HVolume
		// and the sfx setting.
		HAudio.volume = HAudio.volume * (HVolume * GCtrl.volume_sfx);
    }
    
    public virtual void ApplyThrottle(Vector3 relativeVelocity)
    {
        // Closes 20% of the remaining gap each step; a jump from 0 to 1 gives 0.2, then 0.36, then
        // 0.488.
        real_throttle = real_throttle + 0.2f * (throttle - real_throttle);
        // Torque limit: full Acceleration up to two thirds of TopSpeed, then falling linearly to
        // 0.4 × Acceleration; with TopSpeed 20 and Acceleration 400, a forward speed of 16 m/s
        // gives 4 × 400 / 20 × 3 = 240.
        torq = Mathf.Clamp((TopSpeed - Mathf.Abs(relativeVelocity.z)) * Acceleration / TopSpeed * 3, Acceleration * 0.4f, Acceleration);
        foreach (var w in wheels)
        {
            // Negative throttle only removes motor torque; slowing and reversing go through the
            // handbrake.
            if (real_throttle > 0)
            {
                w.collider.brakeTorque = 10;
                if (w.driveWheel)
                    w.collider.motorTorque = real_throttle * torq;
                else
                    w.collider.motorTorque = 0;
            }
            else
            {
                w.collider.motorTorque = 0;
            }

            if (handbrake)
            {
                // Reverse latches once the car is nearly stopped with stop false, and stays on
                // until the handbrake is released.
                if (rigidbody.velocity.magnitude < 0.5 && stop == false) reverse = true;
                if (reverse)
                {
                    if (w.driveWheel)
                        w.collider.motorTorque = -0.5f * torq;
                    else
                        w.collider.motorTorque = 0;
                    w.collider.brakeTorque = 10;
                    if (brakelight != null) ((MeshRenderer)brakelight.GetComponent(typeof(MeshRenderer))).enabled = false;
                }
                else
                {
                    w.collider.motorTorque = 0;
                    // Braking torque plus the 10 applied in every other case; torq is zeroed so
                    // that UpdateSound's pitch drops.
                    w.collider.brakeTorque = BrakeTorque + 10;
                    torq = 0;
                    // The brake light turns on only when CarShadow found no obstacle between the
                    // camera and the shadow.
                    if (brakelight != null && shadow_show) ((MeshRenderer)brakelight.GetComponent(typeof(MeshRenderer))).enabled = true;
                }
            }
            else
            {
                reverse = false;
                w.collider.brakeTorque = 10;
                if (brakelight != null) ((MeshRenderer)brakelight.GetComponent(typeof(MeshRenderer))).enabled = false;
            }
        }
    }

    public virtual void ApplySteering(Vector3 relativeVelocity)
    {
        // A lerp factor of 0.95 closes 95% of the gap each step, so the angle follows steer almost
        // at once.
        currentsteer = Mathf.Lerp(currentsteer, steer, 0.95f);
        if (currentsteer > 0)
        {
            // Slots 0 and 1 get different angles, the larger on slot 1 for positive steer and on
            // slot 0 for negative; for example, steer 20 gives 19 and 22.
            wheels[0].collider.steerAngle = currentsteer * 0.95f;
            wheels[1].collider.steerAngle = currentsteer * 1.1f;
        }
        else
        {
            wheels[0].collider.steerAngle = currentsteer * 1.1f;
            wheels[1].collider.steerAngle = currentsteer * 0.95f;
        }
    }
    
    public virtual void OnGUI()
    {
    }

	public virtual void Main()
	{
        // Sizes wheels for all front and rear transforms; this must run before SetupWheelColliders
        // fills the array.
        wheels = new Wheel[frontWheels.Length + rearWheels.Length];
	}
}
