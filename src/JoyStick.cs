/*
 * Gives steering and throttle from one of three schemes chosen by the "ControlType" preference: an
 * on-screen joystick driven by pointer events, the accelerometer, or a SteerWheel. Pointer
 * handlers turn touches into inputVector, and GetInput returns the vector for the active scheme.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]

public class JoyStick : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler {

    private Image backgroundImage;
    public Image joystickImage;
    private Vector2 inputVector;
    private Vector2 stableVector;
    /// <summary>
    /// True while the joystick graphics are shown, between a press and its release; GetInput uses
    /// it to tell a held stick from a released one.
    /// </summary>
    bool newState;
    /// <summary>
    /// Accelerometer input: x comes from the tilt in Update, y only from ForceSetY.
    /// </summary>
    Vector2 inputVectorAcc;

    int ct;
    public GameObject accBox;
    public GameObject joyBox;

    public SteerWheel steerWheelController;

    void Start() {
        backgroundImage = GetComponent<Image>();
        if(!joystickImage) {
            Debug.LogError("Please Assign the Joystick Image for the the joystick");
        }


        // The default 3 selects the steering wheel; a stored value outside 1–3 leaves all three
        // boxes as they are.
        ct = PlayerPrefs.GetInt("ControlType", 3);
        switch (ct) {
            //Normal
            case 1:
                accBox.SetActive(false);
                joyBox.SetActive(true);
                steerWheelController.gameObject.SetActive(false);
                break;

            //Accelerometer
            case 2:
                accBox.SetActive(true);
                joyBox.SetActive(false);
                steerWheelController.gameObject.SetActive(false);
                break;

            //SteerWheel
            case 3:
                accBox.SetActive(false);
                joyBox.SetActive(false);
                steerWheelController.gameObject.SetActive(true);
                break;
        }

        EnableGraphics(false);

    }

    public void EnableGraphics(bool state) {
        joystickImage.enabled = state;
        backgroundImage.enabled = state;
        newState = state;
    }

    public virtual void OnDrag(PointerEventData ped) {
        if(!joystickImage) {
            Debug.LogError("Please Assign the Joystick Image for the the joystick");
            return;
        }
        EnableGraphics(true);

        Vector2 pos;
        // The local point is divided by the rect size and mapped to −1..1. With a bottom-left
        // pivot, a touch at the middle gives 0.5·2 − 1 = 0; with pivot 1 the point is negative, so
        // 1 is added instead.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(backgroundImage.rectTransform, ped.position, ped.pressEventCamera, out pos)) {
        pos.x = (pos.x / backgroundImage.rectTransform.sizeDelta.x);
        pos.y = (pos.y / backgroundImage.rectTransform.sizeDelta.y);

          float x = (backgroundImage.rectTransform.pivot.x == 1) ? pos.x * 2 + 1 : pos.x * 2 - 1;
        float y = (backgroundImage.rectTransform.pivot.y == 1) ? pos.y * 2 + 1 : pos.y * 2 - 1;

        inputVector = new Vector2(x, y);
        // Clamps to the unit circle: a corner drag of (1, 1) becomes about (0.71, 0.71).
        inputVector = (inputVector.magnitude >= 1.0f) ? inputVector.normalized : inputVector;



        // This copy is not cleared on release, so GetStableAxis keeps the last dragged direction.
        stableVector = inputVector;

        // Move image
        joystickImage.rectTransform.anchoredPosition =
            new Vector3(inputVector.x * (backgroundImage.rectTransform.sizeDelta.x / 2),
                        inputVector.y * (backgroundImage.rectTransform.sizeDelta.y / 2));
        }

    }

    public virtual void OnPointerUp(PointerEventData ped) {
        inputVector = Vector2.zero;

        if (!joystickImage) {
            Debug.LogError("Please Assign the Joystick Image for the the joystick");
            return;
        }
        joystickImage.rectTransform.anchoredPosition = Vector3.zero;
        
        EnableGraphics(false);


    }

    public virtual void OnPointerDown(PointerEventData ped) {
        OnDrag(ped);
    }

    public float GetAxis(string axis) {
        switch (axis) {
            case "Horizontal":
                return inputVector.x;
            case "Vertical":
                return inputVector.y;
            default:
                return 0;
        }
    }

    public float GetStableAxis(string axis) {
        switch (axis) {
            case "Horizontal":
                return stableVector.x;
            case "Vertical":
                return stableVector.y;
            default:
                return 0;
        }
    }


    public float GetAngle() {
        // Measured from straight up, positive to the right: (1, 0) gives 90°, and a centered stick
        // gives 0.
        float angle = Mathf.Atan2(inputVector.x, inputVector.y) * Mathf.Rad2Deg;
        return angle;
    }

    public Vector2 GetInput() {
        
        switch(ct) {
            case 1:
                // Any downward push becomes −1 and any other held position becomes 1 (full
                // throttle); a released stick, with y = 0 and graphics hidden, gives 0.
                float temp = inputVector.y;
                if(temp < 0) {
                    temp = -1;
                }

                if (temp >=0 && newState) {
                    temp = 1;
                }

                return new Vector2(inputVector.x,temp);

            case 2:
                return inputVectorAcc;
            case 3:
                return steerWheelController.GetSteerInput();
        default:
                return Vector2.zero;
        }

        
    }

    public Vector2 GetNormalInput() {
        return inputVector;
    }

    public void ForceSetY(float passedY) {
        inputVectorAcc = new Vector2(inputVectorAcc.x, passedY);
    }

    void Update() {
        if (ct == 2) {
            // Tilt is amplified 3.5 times.
            inputVectorAcc = new Vector2(Input.acceleration.x *3.5f, inputVectorAcc.y);
        }
    }


}
