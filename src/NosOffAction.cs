/*
 * Turns nitro off for one car as the counterpart of NosAction, serializing only CarId. Apply
 * clears NosUsed, puts the physics state back to Normal, disables the NOS children and restores
 * the engine audio max pitch to 1. It then closes the NOS animation and, for the local car outside
 * replays, sends false to the camera's boost handler.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NosOffAction : GameAction
{
    internal int CarId;

    public NosOffAction()
    {
        TypeId = 11;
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
        // An unknown CarId logs an error and ends the coroutine before any car state is touched.
        var car = session.cars.Find(x => x.sessionId == CarId);
        if (car == null)
        {
            Debug.LogError("Can not find car " + CarId);
            yield break;
        }

        car.NosUsed = false;
        car.GetComponent<CarPhysicsController>().carPhysicsState = CarPhysicsController.CarPhysicsState.Normal;
        
        utiles.enableChildrenByName(car.transform, false, "NOS");
        utiles.SetComponentFValue(car.GetComponent<CarSound>(), "engineAudioMaxPitch", 1f);

        if (!session.IsReplay && car.IsMine)
        {
            if (session.mainCamera == null)
            {
                session.mainCamera = GameObject.Find("MainCamera");
            }

            session.mainCamera.SendMessage("_BoostCamera", false, SendMessageOptions.DontRequireReceiver);
        }

        NosAnimation anim = car.gameObject.GetComponent<NosAnimation>();
        if (anim)
        {
            anim.PlayNosAnimationClose();
        }

        yield break;
    }

    public override int GetMemSize()
    {
        return 8;
    }
}
