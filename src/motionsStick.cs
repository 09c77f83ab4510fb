/*
 * Turns a touch or mouse drag into a radial command menu. A press inside effectiveArea anchors a
 * joystick, and the commands are laid out on a circle around that point. Dragging past innerRadius
 * toward a command selects it and stores its vector in a static table keyed by command name, which
 * getForceInput and getForceActive read. Update claims a finger through the static fingers table,
 * so one finger drives only one stick, while mouse input applies only when there are no touches.
 * OnGUI both draws the menu and writes the forces.
 */
using UnityEngine;
using System.Collections.Generic;

public class motionsStick : MonoBehaviour
{
    private static int capturedAreas		= 0;
    public static bool stickActive = false;
    #region member variables
    public Texture joyTexture;
    public Texture selection;
    public Rect effectiveArea;
    private Rect joyRect = new Rect( 0.5f, 0, 0.5f, 1);
    private Rect baseRect = new Rect(0, 0, 0.5f, 1);
    bool mMouseDown;
    public float innerRadius=20;
    public float radius=30;
    Vector3 crntMouseMovePos;
    Vector3 lMouseDownPos;

    [System.Serializable]
    public class joystickcommand
    {
        public string command;
    }
    public Vector2 commandSize = new Vector2(100,20);
    public joystickcommand[] commands = new joystickcommand[0];
    int mSelectedCommand;
			
    /// <summary>
    /// Shared by all instances, so two sticks using the same command name overwrite each other. The
    /// z value is 1 while the command is selected and 0 otherwise.
    /// </summary>
    private static Dictionary<string,Vector3> inputForces = new Dictionary<string,Vector3>();

    int myFingerId = -1;
    /// <summary>
    /// Indexed by touch fingerId. Each slot holds the stick that owns that finger, or null when the
    /// finger is free.
    /// </summary>
    private static motionsStick[] fingers = new motionsStick[10];
    #endregion
	
    void Start()
    {
        mSelectedCommand=-1;
    }

    public static Vector3 getForceInput(string fName)
    {
        if(inputForces.ContainsKey(fName))
            return inputForces[fName];
        return Vector3.zero;
    }

    public static Vector3 lastCheckValue = Vector3.zero;
    /// <summary>
    /// Returns true only while the command is selected. In that case force.x gets the length of the
    /// xy vector and force.y its Atan2 angle in radians, so a stored (3,4,1) gives (5, 0.927). When
    /// it returns false, force is left untouched.
    /// </summary>
    public static bool getForceActive(string fName, ref Vector2 force)
    {
        lastCheckValue = Vector3.zero;
        if(inputForces.ContainsKey(fName))
        {
            if(inputForces[fName].z>0)
            {
                lastCheckValue = inputForces[fName];
                lastCheckValue.z=0;
                force.x = lastCheckValue.magnitude;
                force.y = Mathf.Atan2(lastCheckValue.y,lastCheckValue.x);
            }
            return inputForces[fName].z>0;
        }
		
        return false;
    }

    static void setForceInput(string fName,Vector3 val)
    {
        if(inputForces.ContainsKey(fName))
            inputForces[fName]=val;
        else
            inputForces.Add(fName,val);
    }

    void zeroForces()
    {
        for(int i=0;i < commands.Length;i++)
            setForceInput(commands[i].command, Vector3.zero);
    }

    private static motionsStick activeControl;
    void OnGUI()
    {
        stickActive = mMouseDown;
        if(mMouseDown)
        {
            Vector3 invPos = crntMouseMovePos;
            invPos.y = Screen.height - crntMouseMovePos.y;
            // GUI y runs down from the top while touch and mouse y run up from the bottom, hence
            // Screen.height minus y.
            GUI.DrawTextureWithTexCoords(new Rect(lMouseDownPos.x-30,Screen.height-lMouseDownPos.y-30,60,60),joyTexture,baseRect);
            Vector3 newPos = (crntMouseMovePos-lMouseDownPos);
            float dist = newPos.magnitude;
            if(dist>innerRadius)
                mSelectedCommand = -1;
            // Negated because the drag vector's y points up, while the menu positions use GUI y
            // pointing down.
            float dir = -Mathf.Atan2(newPos.y,newPos.x);

            float angle = 360f/commands.Length;
            for(int i=0;i<commands.Length;i++)
            {
                // Command 0 sits straight above the press point and the others follow
                // counter-clockwise. With four commands they sit at top, left, bottom and right.
                float angularCoord = ((-1)*i*angle*Mathf.Deg2Rad)-Mathf.PI/2;
                Vector3 newPos2 = new Vector2(lMouseDownPos.x+radius*Mathf.Cos(angularCoord),Screen.height-lMouseDownPos.y+radius*Mathf.Sin(angularCoord));
                Rect thePos = new Rect(newPos2.x-commandSize.x/2,newPos2.y-commandSize.y/2,commandSize.x,commandSize.y);
                GUI.skin.label.alignment = TextAnchor.MiddleCenter;
                float dangle = Mathf.Abs(Mathf.DeltaAngle(Mathf.Rad2Deg*dir,Mathf.Rad2Deg*angularCoord));

                setForceInput(commands[i].command,Vector3.zero); 
                // A command is selected when the drag direction is within half a slot of it, which
                // is under 45 degrees either side when there are four commands.
                if(dist>innerRadius && dangle*2<angle)
                {
                    // The vector runs from the command's label to the current finger position in
                    // GUI coordinates.
                    newPos2 = invPos - newPos2;
                    newPos2.z = 1f;
                    setForceInput(commands[i].command,newPos2); 
                    GUI.DrawTexture(thePos,selection);
                    mSelectedCommand=i;
                }
                GUI.Label(thePos,commands[i].command);
            }
            GUI.DrawTextureWithTexCoords(new Rect(crntMouseMovePos.x-30,Screen.height-crntMouseMovePos.y-30,60,60),joyTexture,joyRect);
        }

    }

    bool mouseInEffectiveArea(Vector3 mPos)
    {
        // effectiveArea holds fractions of the screen in bottom-left coordinates, so (0.5, 0, 0.5,
        // 1) covers the right half.
        return new Rect(Screen.width*effectiveArea.x,Screen.height*effectiveArea.y,Screen.width*effectiveArea.width,Screen.height*effectiveArea.height).Contains((Vector2)mPos);
    }

    /// <summary>
    /// Frees the slots of ended or cancelled touches it passes, and claims the first unowned touch
    /// inside obj's area.
    /// </summary>
    static bool getFreeTouch(motionsStick obj)
    {
        foreach(Touch t in Input.touches)
        {
            if(t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended)
            {
                fingers[t.fingerId] = null;
            }
            else
            {
                if(fingers[t.fingerId]==null && obj.mouseInEffectiveArea(t.position))
                {
                    fingers[t.fingerId] = obj;
                    obj.myFingerId = t.fingerId;
                    return true;
                }
            }
        }	
        return false;
    }

    /// <summary>
    /// Releases the finger and returns -1 when the touch has ended, was cancelled or has
    /// disappeared.
    /// </summary>
    int getTouchId()
    {
        if(myFingerId == -1)
            return -1;
			
        for(int i=0;i<Input.touchCount;i++)
        {
            Touch t = Input.touches[i];
            if(t.fingerId == myFingerId)
            {
                if(t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended)
                {
                    fingers[myFingerId] = null;
                    myFingerId=-1;
                    return -1;
                }

                return i;
            }
        }
        fingers[myFingerId] = null;
        myFingerId=-1;
        return -1;

    }
    void Update()
    {
        bool mMouseDownNow = false;
        if(!mMouseDown)
        {
            if(getFreeTouch(this))
            {
                int nextFinger = getTouchId();
                if(nextFinger!=-1)
                {
                    mMouseDownNow = true;
                    crntMouseMovePos = Input.touches[nextFinger].position;
                }
            }
        }
        else
        {
            int nextFinger = getTouchId();
            if(nextFinger!=-1)
            {
                mMouseDownNow = true;
                crntMouseMovePos = Input.touches[nextFinger].position;
            }
        }


			
        // Stays on after the press even outside the area, but is taken only if no other stick
        // holds activeControl.
        if(Input.touchCount==0 && Input.GetMouseButton(0)==true)
        {
            if(mouseInEffectiveArea(Input.mousePosition)==true || mMouseDown==true)
            {
					
                if(activeControl==null || (activeControl!=null && activeControl == this))
                {
                    mMouseDownNow = true;
                    crntMouseMovePos = Input.mousePosition;
                }
            }
        }	

        if(mMouseDownNow)
        {
            // On the first pressed frame the current point becomes the joystick origin.
            if(!mMouseDown)
            {
                lMouseDownPos = crntMouseMovePos;
                activeControl=this;
                capturedAreas++;
            }
            mMouseDown = true;
        }
        else if(mMouseDown == true)
        {
            capturedAreas--;
            if(activeControl==this)
                activeControl=null;
            if(mSelectedCommand != -1)
                print("selected command : " + commands[mSelectedCommand].command + "  " + mSelectedCommand);
            zeroForces();
            mMouseDown=false;
            mSelectedCommand=-1;
        }
    }
}
