using UnityEngine;
using System.Collections;

public partial class CameraController : MonoBehaviour
{
    public Transform target;                        //Assign a target to this gameobject to make it foloowing, i.e. assign player in inspector
    public int currentPoint = 0;		            //Camera current mode

    int totalNumberOfModes = 0;	                    //Camera total number of modes

    [System.Serializable]      	                    //Serailized to show in inspector. used so that all data can be accessible in one line, [distance, height, heightDamping, rotationDamping, fov]
    public struct camPara
    {
        public float distance;                      //distance from target, using negative Z transformation
        public float height;                        //height from target
        public float heightDamping;                 //verticle position lerp value
        public float rotationDamping;               //horizontal rotation lerp value
        public float fov;                           //field of view for perspective
    }             

    public camPara[] cameraParameters;	            /* Camera mode is stored in an array which stores its distance and height parameters*/
    bool setFOV = true;                             /*Flag is FOV is set or not*/

    float tempIntensity;                            /*To store amount of intensity we need to shake*/
    float tempDuration;                             /*To store "how long to shake" value*/
    float shakeCounter;                             /*Counter, decrease this value to make it shake*/

    public Transform childCam;                      //To store the child camera
    Quaternion tempRot;                             /*Temperory quaternion to return back*/

    public float lerp = 0.56f;                      //lerp value to increase speed of camera following
    public float shakeIntensity = 1f;		        //Shake value, reccomended to keep 1
    public float shakeDuration = 0.5f;		        //shake duration, can increase if you want more delay post shake
    public float maxDistForShaking = 50f; 	        //if explosion happens more distance away than 50 player will not shake
    public MeshRenderer borderModel;                //wall meshrenderer		        
    private Material borderMat;                     //border material

    public float borderFadeMin = 10.0f;   	        //min distance from centre
    public float borderFadeMax = 20.0f; 	        //mex distance from centre   
    public LayerMask camCollision;                  //Camera Collision layer masks

    private MeshRenderer currentFadeObject;	        //things like walls,tree etc	
    public Material thingsNormal;			        //normal transparency material
    public Material thingsFaded;			        //faded transparency material

    private CarControllerMobile myCar;		        //Player car for its avalibility status

    public Vector3 offset;                          //mode 0's offset from the target
    Vector3 tempPos;                                /*Temperory position to return back*/
    Vector3 predictedPos;                           /*Where the camera goes this frame, checked for collisions*/


    // Use this for initialization
    void Start()
    {
        setFOV = true;	                            //set status flag for FOV to true
        tempRot = transform.rotation;				//save rotation temperory
        tempPos = transform.position;				//save position temperory

        totalNumberOfModes = cameraParameters.Length;  //calculating number of modes

        currentPoint = PlayerPrefs.GetInt("CameraMode", 3);  //loading last used camera mode


        borderMat = borderModel.material;            //getting border material
        StartCoroutine(BorderFade());                 //border fade on starting
    }

    IEnumerator BorderFade()
    {
        float distToLerp = borderFadeMax - borderFadeMin;  //total distance to lerp
        float awayDist = borderModel.bounds.size.x / 2;    //centre to border wall distance
        float getDist = (Vector2.zero - new Vector2(transform.position.x, transform.position.z)).magnitude;		//Distance between my object and zero point
        Color savedBorderColor = borderMat.color;     //to store border colour


        while (true)
        {
            if (target)	//target object
                getDist = (Vector2.zero - new Vector2(target.position.x, target.position.z)).magnitude;  //Distance between target object and zero point
            float deltaDist = awayDist - getDist;		//using current distance, find out how close we are to border 

            //if our target and cam both are close to zero, no need to fade anything
            if (deltaDist > borderFadeMin)
            {
                //if we are very far from border, border and transparency of border should be max,higher than borderFadeMax then difference will be constant, so border will become hidden
                if (deltaDist > borderFadeMax)
                {
                    borderModel.enabled = false;
                }
                else
                {
                    //if distance is between valid values, then just lerp intensity
                    borderModel.enabled = true;
                    borderMat.SetColor("_Color", new Color(savedBorderColor.r, savedBorderColor.g, savedBorderColor.b, 1f - Mathf.Clamp01((deltaDist - borderFadeMin) / (borderFadeMax - borderFadeMin))));
                }
            }
            yield return null;
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (!target)            //if target not found
        {
            transform.position = tempPos;
            transform.rotation = tempRot;
            return;
        }

        if (!target.gameObject.activeSelf)      //if target i not active, meaning other player, do nothing
        {
            shakeCounter = 0f;
            return;
        }

        //if we have player but not player script, assign
        if (target && !myCar)
            myCar = target.GetComponent<CarControllerMobile>();

        //if we have player, is car not enabled, do nothing
        if (myCar && !(myCar.IsCarEnabled()))
        {
            shakeCounter = 0f;
            return;
        }

        switch (currentPoint)		//According to curren tmode, set appropriate function
        {
            case 0:
                StuckAtPoint();
                break;

            default:
                SmoothFollow(currentPoint);
                break;
        }

        //do shaking
        if (shakeCounter > 0.0f)
        {
            //shake while shakecounter is not zero
            shakeCounter -= Time.deltaTime;
            childCam.localPosition = Random.insideUnitSphere * tempIntensity;
        }
        else
        {
            childCam.localPosition = Vector3.zero;
        }


        CollisionCheck();		//check collision every frame

    }


    RaycastHit GetCollision()	//do a raydcast and return the value
    {
        RaycastHit hit;
        Physics.Raycast(new Ray(target.position, predictedPos - target.position), out hit, (predictedPos - target.position).magnitude, camCollision);  	//do a raycast from target to camera direction
        return hit;
    }

    void CollisionCheck()
    {
        if (!target)
            return;

        RaycastHit hit = GetCollision();        //get raycast hit data

        if (hit.collider)	//if hits something
        {
            MeshRenderer mr = null;
            if (hit.collider.GetComponent<MeshRenderer>() && hit.collider.tag != "Border")	//if thez hit is not border, then we go in bit transparent mode
            {
                mr = hit.collider.GetComponent<MeshRenderer>();
                mr.material = thingsFaded;	//set hit object as transparent faded
            }

            if (currentFadeObject && mr != currentFadeObject)	//turn currently faded objects back to normal
            {
                currentFadeObject.material = thingsNormal;
            }

            currentFadeObject = mr;
        }
        else if (currentFadeObject)
        {
            //if previously hit something, reset it
            currentFadeObject.material = thingsNormal;

            currentFadeObject = null;
        }


        transform.position = predictedPos;          //before changing the position of script in function call thats it, script is attached to this,
        //do not wanna change its position

        transform.LookAt(target);		//make camera look at target
    }


    public void ChangeMode()		//change the mode
    {
        if (!setFOV)        //if fov is set, just resetting the FOV since not exact 60
        {
            setFOV = true;
        }
        if (childCam)
            childCam.GetComponent<Camera>().fieldOfView = 60f;

        currentPoint++;
        if (currentPoint > totalNumberOfModes)  //if number of modes exceeded "currentPoint" then roll it back so it will be the first mode on next switch
        {
            currentPoint = 0;
        }

        Debug.Log("Cam Mode Changed : " + currentPoint);
        PlayerPrefs.SetInt("CameraMode", currentPoint); //save camera mode for next play

    }

    void StuckAtPoint()		//this is the first mode, its not a nmumber thus separately done
    {
        Vector3 desiredPosition = target.position + offset;
        predictedPos = Vector3.Lerp(transform.position, desiredPosition, Time.smoothDeltaTime * lerp);      //lerping during shaking after explosion
    }

    void SmoothFollow(int newCurrentPoint)      //other modes which are numeric thus easy to handle
    {
        camPara currentPara = cameraParameters[newCurrentPoint - 1];    //get current parameters as per mode number

        //set field of view
        if (childCam && setFOV)
        {
            childCam.GetComponent<Camera>().fieldOfView = currentPara.fov;
            setFOV = false;
        }

        // Calculate the current rotation angles
        float wantedRotationAngle = target.eulerAngles.y;
        float wantedHeight = target.position.y + currentPara.height;

        float currentRotationAngle = transform.eulerAngles.y;
        float currentHeight = transform.position.y;

        // Damp the rotation around the y-axis
        currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, currentPara.rotationDamping * Time.deltaTime);

        // Damp the height
        currentHeight = Mathf.Lerp(currentHeight, wantedHeight, currentPara.heightDamping * Time.deltaTime);

        // Convert the angle into a rotation
        Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

        // Set the position of the camera on the x-z plane to:
        // distance meters behind the target
        Vector3 newPos = target.position;
        newPos -= currentRotation * Vector3.forward * currentPara.distance;

        // Set the height of the camera
        newPos.y = currentHeight;

        predictedPos = newPos;	//initializing it for collision checks
    }

    public void ShakeItFrom(Vector3 expoPos)        //call it when explosion happens, shakes towards direction
    {

        float dist = (transform.position - expoPos).magnitude;      //distance explosion happens

        float diminishAmt = 1f - (Mathf.Clamp01((dist / maxDistForShaking)));   //diminish amount, we want less shaking on far away explosion

        tempIntensity = shakeIntensity * diminishAmt;	//we do not want to change the actual intensity in inmspector, thus dealing with temperory intensit

        tempDuration = shakeDuration * diminishAmt;		//same here

        shakeCounter = tempDuration;	//setting duration to shake counter
    }



}
