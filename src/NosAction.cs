/*
 * Turns nitro on for one car as a serializable action whose only field is CarId. Apply sets the
 * car's NOS flag and physics state, enables its NOS children and raises the engine audio max pitch
 * to 1.15. It also opens the NOS animation and, for the local car outside replays, sends the boost
 * signal to the main camera. NosOffAction reverses each of these steps.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NosAction : GameAction
{
    internal int CarId;

    public NosAction()
    {
        TypeId = 9;
    }

    public override void Write(BinaryWriter w)
    {
        base.Write(w);

        w.Write(CarId);
    }

    public override void Read(BinaryReader r)
    {
        base.Read(r);

        CarId = r.ReadInt32();
    }

    public override IEnumerator Apply(GameSession session)
    {
        var car = session.cars.Find(x => x.sessionId == CarId);
        if (car == null)
        {
            Debug.LogError("Can not find car " + CarId);
            yield break;
        }

        car.NosUsed = true;
        car.GetComponent<CarPhysicsController>().carPhysicsState = CarPhysicsController.CarPhysicsState.Noose;

        utiles.enableChildrenByName(car.transform, true, "NOS");
        utiles.SetComponentFValue(car.GetComponent<CarSound>(), "engineAudioMaxPitch", 1.15f);

        if (!session.IsReplay && car.IsMine)
        {
            if (session.mainCamera == null)
            {
                // The camera reference is looked up by name only when the session does not hold
                // one yet.
                session.mainCamera = GameObject.Find("MainCamera");
            }

            session.mainCamera.SendMessage("_BoostCamera", true, SendMessageOptions.DontRequireReceiver);
        }

        NosAnimation anim = car.transform.GetComponent<NosAnimation>();
        if (anim)
        {
            anim.PlayNosAnimationOpen();
        }

        yield break;
    }

    public override int GetMemSize()
    {
        return 8;
    }
}
