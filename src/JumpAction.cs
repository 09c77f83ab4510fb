/*
 * Applies a car jump as a coroutine. The jump fires only when all four wheels touch the ground: it
 * pushes the car's rigidbody with JumpVector and TorqueVector and adds extra flip impulses when
 * the jump counter reaches two. It then switches on the Jumper child and, for the local car,
 * records jump state and shakes the camera. Afterwards it polls every frame until all four wheels
 * are grounded again, resets the counters and undoes those effects. Because the coroutine stays
 * alive while the car is airborne, the car's jumpCount and lastJumpTime are state shared between
 * successive jump actions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JumpAction : GameAction
{
    internal int CarId;
    internal Vector3 JumpVector = Vector3.zero;
    internal Vector3 TorqueVector = Vector3.zero;

    public JumpAction()
    {
    }

    public override IEnumerator Apply(GameSession session)
    {
        var car = session.cars.Find(x => x.sessionId == CarId);
        if (car == null)
        {
            Debug.LogError("Can not find car " + CarId);
            yield break;
        }

        Jumper jumper = null;

        // A single wheel off the ground counts as airborne, so no impulse is applied and control
        // goes straight to the landing loop.
        bool onGround = car.carControl.wheelFlOnGround && car.carControl.wheelFrOnGround && car.carControl.wheelRlOnGround && car.carControl.wheelRrOnGround;
        float elapsedJumpTime = UnityEngine.Time.time - car.lastJumpTime;

        bool allowSecondJump = false;
        if (onGround || allowSecondJump)
        {
            ++car.jumpCount;
            car.lastJumpTime = UnityEngine.Time.time;

            car.GetComponent<Rigidbody>().AddRelativeForce(JumpVector, ForceMode.Impulse);
            car.GetComponent<Rigidbody>().AddRelativeTorque(TorqueVector, ForceMode.Impulse);

            // On the counter's second step, steering and motor input add a directed flip. For
            // example, steerInput -0.5 adds torque 300000 about local z and a push of -50000 along
            // local x. Forward motor input with gearInput 1 adds torque 300000 about local x and
            // 40000 along local z. Steering within ±0.1 adds nothing.
            if (car.jumpCount == 2)
            {
                if (car.carControl.steerInput < -0.1)
                {
                    car.GetComponent<Rigidbody>().AddRelativeTorque(new Vector3(0f, 0f, 300000f), ForceMode.Impulse);
                    car.GetComponent<Rigidbody>().AddRelativeForce(new Vector3(-50000f, 0f, 0f), ForceMode.Impulse);
                }
                else if (car.carControl.steerInput > 0.1)
                {
                    car.GetComponent<Rigidbody>().AddRelativeTorque(new Vector3(0f, 0f, -300000f), ForceMode.Impulse);
                    car.GetComponent<Rigidbody>().AddRelativeForce(new Vector3(50000f, 0f, 0f), ForceMode.Impulse);
                }

                if (car.carControl.motorInput > 0.1)
                {
                    if (car.carControl.gearInput == -1)
                    {
                        car.GetComponent<Rigidbody>().AddRelativeTorque(new Vector3(-300000f, 0f, 0f), ForceMode.Impulse);
                        car.GetComponent<Rigidbody>().AddRelativeForce(new Vector3(0f, 0f, -40000f), ForceMode.Impulse);
                    }
                    else if (car.carControl.gearInput > 0)
                    {
                        car.GetComponent<Rigidbody>().AddRelativeTorque(new Vector3(300000f, 0f, 0f), ForceMode.Impulse);
                        car.GetComponent<Rigidbody>().AddRelativeForce(new Vector3(0f, 0f, 40000f), ForceMode.Impulse);
                    }
                }
            }

            // Without this wait, the landing loop could read the wheel flags in the same frame as
            // the impulse, while they still report grounded.
            yield return new WaitForSeconds(0.1f);

            jumper = car.transform.GetComponentInChildren<Jumper>();
            if (jumper)
            {
                jumper.JumpOn();
            }

            if (car.IsMine)
            {
                car.IsJumping = true;
                car.JumpVector = JumpVector;
                car.JumpTorqueVector = TorqueVector;
            }

            if (car.IsMine && !session.IsReplay)
            {
                // The shake is a true/false pair sent 0.1 s apart; DontRequireReceiver lets the
                // message go unanswered without an error.
                session.mainCamera.SendMessage("_ShakeCam", true, SendMessageOptions.DontRequireReceiver);
                yield return new WaitForSeconds(0.1f);
                session.mainCamera.SendMessage("_ShakeCam", false, SendMessageOptions.DontRequireReceiver);
                GameData.JumpOn(car.GetComponent<Rigidbody>().position);
            }
        }

        // Exits only once all four wheels are grounded; yield return null re-checks once per
        // frame.
        while (true)
        {
            onGround = car.carControl.wheelFlOnGround && car.carControl.wheelFrOnGround && car.carControl.wheelRlOnGround && car.carControl.wheelRrOnGround;
            if (onGround)
            {
                car.jumpCount = 0;
                car.lastJumpTime = 0f;

                if (jumper != null)
                {
                    jumper.JumpOff();
                }

                if (car.IsMine)
                {
                    car.IsJumping = false;
                }

                if (car.IsMine && !session.IsReplay)
                {
                    session.mainCamera.SendMessage("_ShakeCam", true, SendMessageOptions.DontRequireReceiver);
                    yield return new WaitForSeconds(0.1f);
                    session.mainCamera.SendMessage("_ShakeCam", false, SendMessageOptions.DontRequireReceiver);
                    GameData.JumpOff(car.GetComponent<Rigidbody>().position);
                }

                yield break;
            }
            else
            {
                yield return null;
            }
        }
    }

    public override int GetMemSize()
    {
        return 8;
    }
}
