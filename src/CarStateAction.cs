/*
 * Carries one car's full state and driver inputs, keyed by CarId, and replays them on the matching
 * car in session.cars. As with the ball, the snapshot held in the car's lastRuning is stopped and
 * used as the start of the blend. Each snapshot therefore interpolates from the previous one
 * toward itself until the next one arrives, then snaps to its own values. Write and Read must keep
 * the same field order.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class CarStateAction : GameAction
{
    // A car that is not driven has no snapshot yet.
    internal static readonly CarStateAction NonDriving = null;

    internal int CarId;

    internal Vector3 Position = default(Vector3);

    internal Quaternion Rotation = default(Quaternion);

    internal Vector3 Velocity = default(Vector3);

    internal Vector3 AngularVelocity = default(Vector3);

    internal float MotorInput;

    internal float SteerInput;

    internal int GearInput;

    internal float BrakeInput;

    internal float HandbrakeInput;

    internal bool Flagout;

    internal bool Honkhorn;

    internal bool LightOn;

    internal bool HazardOn;

    internal bool SirenOn;

    internal bool stop;

    public CarStateAction()
    {
        this.TypeId = 3;
    }

    public override void Write(BinaryWriter w)
    {
        base.Write(w);
        w.Write(this.CarId);
        w.Write(this.Position.x);
        w.Write(this.Position.y);
        w.Write(this.Position.z);
        w.Write(this.Rotation.x);
        w.Write(this.Rotation.y);
        w.Write(this.Rotation.z);
        w.Write(this.Rotation.w);
        w.Write(this.Velocity.x);
        w.Write(this.Velocity.y);
        w.Write(this.Velocity.z);
        w.Write(this.AngularVelocity.x);
        w.Write(this.AngularVelocity.y);
        w.Write(this.AngularVelocity.z);
        w.Write(this.MotorInput);
        w.Write(this.SteerInput);
        w.Write(this.GearInput);
        w.Write(this.BrakeInput);
        w.Write(this.HandbrakeInput);
        w.Write(this.Flagout);
        w.Write(this.Honkhorn);
        w.Write(this.LightOn);
        w.Write(this.HazardOn);
        w.Write(this.SirenOn);
    }

    public override void Read(BinaryReader r)
    {
        base.Read(r);
        this.CarId = r.ReadInt32();
        this.Position.x = r.ReadSingle();
        this.Position.y = r.ReadSingle();
        this.Position.z = r.ReadSingle();
        this.Rotation.x = r.ReadSingle();
        this.Rotation.y = r.ReadSingle();
        this.Rotation.z = r.ReadSingle();
        this.Rotation.w = r.ReadSingle();
        this.Velocity.x = r.ReadSingle();
        this.Velocity.y = r.ReadSingle();
        this.Velocity.z = r.ReadSingle();
        this.AngularVelocity.x = r.ReadSingle();
        this.AngularVelocity.y = r.ReadSingle();
        this.AngularVelocity.z = r.ReadSingle();
        this.MotorInput = r.ReadSingle();
        this.SteerInput = r.ReadSingle();
        this.GearInput = r.ReadInt32();
        this.BrakeInput = r.ReadSingle();
        this.HandbrakeInput = r.ReadSingle();
        this.Flagout = r.ReadBoolean();
        this.Honkhorn = r.ReadBoolean();
        this.LightOn = r.ReadBoolean();
        this.HazardOn = r.ReadBoolean();
        this.SirenOn = r.ReadBoolean();
    }

    public override int GetMemSize()
    {
        return 85;
    }

    public override IEnumerator Apply(GameSession session)
    {
        // CarId must equal the sessionId that CreateCarAction assigned. With no match, the
        // snapshot is logged and dropped without becoming lastRuning.
        NetworkRigidbody rigid = session.cars.Find((NetworkRigidbody x) => x.sessionId == this.CarId);
        if (rigid == null)
        {
            Debug.LogError("rigid is null for car " + this.CarId);
            yield break;
        }
        // The chain is kept per car on its NetworkRigidbody, so snapshots of different cars do not
        // stop each other.
        if (rigid.lastRuning != null)
        {
            rigid.lastRuning.stop = true;
        }
        CarStateAction prev = rigid.lastRuning;
        rigid.lastRuning = this;
        if (prev == null)
        {
            yield break;
        }
        if (session.IsReplay && !rigid.visible)
        {
            // Cars cloned by CreateCarAction.CachedApply end up hidden. They are shown here once a
            // snapshot with a predecessor arrives.
            rigid.setVisible(true);
        }
        GameObject car = rigid.gameObject;
        float smooth = UnityEngine.Time.deltaTime * 5f;
        // Snaps the car to the previous snapshot before blending, so every interpolation starts
        // from the same pose.
        car.rigidbody.position = prev.Position;
        car.rigidbody.rotation = prev.Rotation;
        car.rigidbody.velocity = prev.Velocity;
        car.rigidbody.angularVelocity = prev.AngularVelocity;
        CarControl carControl = car.GetComponent<CarControl>();
        float t = prev.Time;
        while (!stop)
        {
            yield return new WaitForFixedUpdate();
            t += UnityEngine.Time.smoothDeltaTime;
            // t grows by smoothDeltaTime after each physics step, and lerpVal is the share of the
            // gap between the two snapshot times covered so far. For example, prev.Time 1.0, Time
            // 1.2 and 0.05 s elapsed give 0.25. Lerp and Slerp clamp the value at 1, so the car
            // holds this snapshot's pose if the next one is late.
            float lerpVal = (t - prev.Time) / (Time - prev.Time);
            Vector3 position = Vector3.Lerp(prev.Position, Position, lerpVal);
            car.rigidbody.position = position;
            Quaternion rotation = Quaternion.Slerp(prev.Rotation, Rotation, lerpVal);
            car.rigidbody.rotation = rotation;
            Vector3 velocity = Vector3.Lerp(prev.Velocity, Velocity, lerpVal);
            car.rigidbody.velocity = velocity;
            Vector3 angularVelocity = Vector3.Lerp(prev.AngularVelocity, AngularVelocity, lerpVal);
            car.rigidbody.angularVelocity = angularVelocity;
        }
        // After stop is set, waits one more physics step and then applies this snapshot exactly,
        // together with its control inputs, which are never interpolated.
        yield return new WaitForFixedUpdate();
        car.rigidbody.position = Position;
        car.rigidbody.rotation = Rotation;
        car.rigidbody.velocity = Velocity;
        car.rigidbody.angularVelocity = AngularVelocity;
        carControl.motorInput = MotorInput;
        carControl.steerInput = SteerInput;
        carControl.gearInput = GearInput;
        carControl.brakeInput = BrakeInput;
        carControl.handbrakeInput = HandbrakeInput;
        carControl.flagOut = Flagout;
        carControl.honkHorn = Honkhorn;
        carControl.lightsOn = LightOn;
        carControl.hazardsOn = HazardOn;
        carControl.sirenOn = SirenOn;
    }
}
