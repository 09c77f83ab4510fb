/*
 * Sends one countdown step as a serializable action whose only field is count; Apply writes that
 * step onto both team labels of the session's ball.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShowCountAction : GameAction
{
    internal int count;

    public ShowCountAction()
    {
        TypeId = 10;
    }

    public override void Write(BinaryWriter w)
    {
        base.Write(w);

        w.Write(count);
    }

    public override void Read(BinaryReader r)
    {
        base.Read(r);

        count = r.ReadInt32();
    }

    public override IEnumerator Apply(GameSession session)
    {
        Debug.Log("ShowCount " + count);

        // When the session has no ball, the step is dropped silently.
        if (session.myBall == null)
            yield break;

        // A positive count shows the number, zero shows "Go", and any negative count restores the
        // ball through _backToNormal.
        if (count > 0)
        {
            session.myBall.teamName1.text = session.myBall.teamName2.text = count.ToString();
        } 
        else if (count == 0)
        {
            session.myBall.teamName1.text = session.myBall.teamName2.text = "Go";
        } 
        else
        {
            session.myBall._backToNormal();
        }

        yield break;
    }

    public override int GetMemSize()
    {
        return 8;
    }
}
