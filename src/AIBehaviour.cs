using UnityEngine;
using System.Collections;
using System;
using System.Reflection;
using System.Collections.Generic;
/// <summary>
/// Stack of hand-driven behaviours: Update calls MoveNext on the head node only, so just the newest
/// pushed behaviour runs and the ones below it wait until it finishes.
/// </summary>
public class AIBehaviour : MonoBehaviour
{
    /// <summary>
    /// Every live instance is listed here; it is added in Awake and removed in OnDestroy.
    /// </summary>
    public static List<AIBehaviour> all = new List<AIBehaviour>();

    [NonSerialized]   public AIBehaviourNode Head;

    public void Awake()
    {
        all.Add(this);
    }

    public void OnDestroy()
    {
        all.Remove(this);
    }

    // Use this for initialization
    public void Start()
    {
    }

    /// <summary>
    /// Get IEnumator from a specific method of target object
    /// </summary>
    /// <param name="obj"> target</param>
    /// <param name="behaviour"> method name</param> 
    /// <param name="args">arguments of target method function</param>
    /// <returns>IEnumator from a specific method of target object </returns>
    IEnumerator GetMethod(object obj,string behaviour,params object[] args)
    {
        MethodInfo method = null;
        Type t = obj.GetType();
        Type[] paramTypes = null;

        try
        {
            //while method is not found
            while (method == null && t != null)
            {
                // Overloads are matched by the runtime type of each argument. A null argument
                // throws here; the catch logs it and returns null.
                paramTypes =  new Type[args.Length];
                for(int i = 0; i<args.Length;i++)
                {
                    paramTypes[i] = args[i].GetType();
                }
                //find method using type matching
                //this is to allow function overloading
                method = t.GetMethod(behaviour, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, paramTypes, null);

                // Asking a derived type with NonPublic does not return private methods of its base
                // classes, so the search climbs the chain until one matches.
                t = t.BaseType;
            }

            if (method == null)
            {
                return null;
            }

            // Invoking an iterator method only builds the enumerator; its body does not run until
            // the first MoveNext.
            return (IEnumerator)method.Invoke(obj, args);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            Debug.LogError("behaviour = " + behaviour + " args Count = " + args.Length);
            return null;
        }
    }

    /// <summary>
    /// Push a new behaviour node which invoke behaviour method
    /// then, the behaviour node will be stored in a stack, and 
    /// the latest behaviour will be excuted first until it finish.
    /// this is flexible but quite conmplex since you will need to find the behaviour and function for 
    /// some behaviour graphs to be connected.
    /// </summary>
    /// <param name="behaviour"> SPECIFIC METHOD</param>
    /// <param name="args"> args passed to the behaviour method</param>
    /// <returns>the instances of behaviour invoke</returns>
    public IEnumerator Push(string behaviour, params object[] args)
    {
         IEnumerator method = GetMethod(this,behaviour,args);
        // An unknown name or signature pushes nothing, and the caller gets null.
        if (method == null)
        {
            return null;
        }
        
        AIBehaviourNode node = new AIBehaviourNode();
        node.MethodName = behaviour;
        node.Method = method;
        // The value a running behaviour yields is never read by Update, so "yield return
        // Push(...)" just pauses it for one frame; it resumes after the pushed node is popped.
        node.Next = Head;
        node.Args = args;
        Head = node;

        return method;
    }



    /// <summary>
    /// pop behaviour out of the stack, and excute it first
    /// this is very useful if you want to switch behaviour 
    /// </summary>
    /// <returns></returns>
    public IEnumerator Pop()
    {
        if (Head == null)
        {
            return null;
        }
        // The dropped enumerator is not resumed or disposed.
        Head = Head.Next;

        return null;
    }

    /// <summary>
    /// Wait all behaviour
    /// </summary>
    /// <param name="time">seconds</param>
    /// <returns></returns>
    public IEnumerator Wait(float time)
    {
        IEnumerator WaitBehaviour = Push("wait", time);

        return WaitBehaviour;
    }

    IEnumerator wait(float time)
    {
        float prevTime = Time.realtimeSinceStartup;
        float elapsedTime = 0;
        while (elapsedTime < time)
        {
            // Real time is scaled by timeScale. At 0.5, a 2 second wait takes 4 real seconds; at
            // 0, it never ends.
            elapsedTime += (Time.realtimeSinceStartup - prevTime) * Time.timeScale;
            prevTime = Time.realtimeSinceStartup;
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// Replace the first node
    /// </summary>
    /// <param name="behaviour"></param> 
    /// <param name="args"></param>
    /// <returns></returns>
    public IEnumerator Replace(string behaviour,params object[] args)
    {
        if (Head == null)
        {
            return null;
        }

        // The top node is removed even if the following Push fails.
        Head = Head.Next;
        return Push(behaviour,args);
    }

    /// <summary>
    /// Replace all node with the specific behaviour invoke method.
    /// </summary>
    /// <param name="behaviour"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    public IEnumerator ReplaceAll(string behaviour, params object[] args)
    {
        // The whole stack is discarded even if the following Push fails.
        Head = null;
        return Push(behaviour,args);
    }

    // Update is called once per frame
    public void Update()
    {
        if (Head == null)
            return;

        AIBehaviourNode current = Head;
        bool moved = current.Method.MoveNext();
        if (!moved)
        {
            // The node below becomes head and advances on the next frame.
            if (Head == current)
            {
                Pop();
            }
            else
            {
                for (AIBehaviourNode n = Head; n != null; n = n.Next)
                {
                    if (n.Next == current)
                    {
                        n.Next = current.Next;
                        break;
                    }
                }
            }
        }
    }

}


public class AIBehaviourNode
{
    public IEnumerator Method;
    public string MethodName;
    public object[] Args;
    public AIBehaviourNode Next;


    public string GetArgsString()
    {
        string argsString = "(";
        // Args must not be null; null entries print as "null".
        for (int i = 0; i < Args.Length;i++)
        {
            if (Args[i] == null)
                argsString += "null";
            else
                argsString += Args[i].ToString();

            if (i < Args.Length - 1)
                argsString += ", ";
        }
        argsString += ")";
        return argsString;
    }

}
