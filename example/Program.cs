// The start: loads the game and reads the player's actions from standard input, one a line (see the README).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Drives the game from text. Main boots a scene, then passes each input line to Do. Do handles the
/// fixed verbs itself and hands any other first word to Press as a button call.
/// </summary>
public static class Program
{
    /// <summary>
    /// With "pong" as the first argument, the Pong scene is booted instead of the menu. The loop
    /// then reads lines until input ends or the application quits.
    /// </summary>
    public static void Main(string[] args)
    {
        bool quit = false;
        // The quitting event only sets the flag. The loop checks it before reading, so no further
        // line is taken once something in the game has quit the application.
        Application.quitting += () => quit = true;
        if (args.FirstOrDefault() == "pong")
            Scenes.BootPong();
        else
            Scenes.Boot();
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                // A failing line is reported and the loop goes on with the next one, so one bad
                // command does not end the run.
                Do(line);
            }
            catch (Exception e)
            {
                // Press calls methods through reflection, which wraps their errors in a
                // TargetInvocationException; printing the inner message shows the method's own
                // error rather than the wrapper.
                Console.WriteLine("Error: " + (e.InnerException ?? e).Message);
            }
        }
        // The end of input closes the app, and Unity writes the preferences then.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// GameObject.Find sees only active objects, so verbs that use this cannot reach hidden ones. A
    /// miss becomes an error line here rather than a null reference later.
    /// </summary>
    static GameObject Named(string name) => GameObject.Find(name) ?? throw new ArgumentException("no object named " + name);

    /// <summary>
    /// The invariant culture makes "0.5" parse the same whatever the machine's locale is.
    /// </summary>
    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    public static void Do(string line)
    {
        // Splitting on single spaces means a doubled space leaves an empty word in the middle of
        // the line.
        string[] words = line.Trim().Split(' ');
        // A blank line yields an empty first word, so it is skipped, without echo, like a line
        // starting with "#".
        if (words[0].Length == 0 || words[0].StartsWith("#"))
            return;
        // Echoing the trimmed command before its output keeps each reply next to the line that
        // caused it.
        Console.WriteLine("> " + line.Trim());
        // The last word is the value for wait, slide, toggle, axis and tilt; the other verbs do
        // not use it.
        string last = words[words.Length - 1];
        switch (words[0])
        {
            case "wait":
                // Waiting runs whole frames of Scenes.Frame seconds, rounded to the nearest count:
                // "wait 1" gives 1/(1/30) = 30 steps, "wait 0.1" gives 3, and anything under half
                // a frame gives none.
                for (int i = 0; i < Math.Round(Num(last) / Scenes.Frame); i++)
                    EngineLoop.Step(Scenes.Frame);
                return;
            case "screen":
                Console.WriteLine("[scene " + SceneManager.GetActiveScene().name + "]");
                // Only the active scene's roots are listed, so objects moved into
                // DontDestroyOnLoad stores, such as the prefab stores, do not appear.
                foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
                    Print(root.transform);
                // After the scene tree, each string in EngineLoop.Labels is printed with a [gui]
                // prefix.
                foreach (string label in EngineLoop.Labels)
                    Console.WriteLine("[gui] " + label);
                return;
            case "type":
                // Everything after the object name becomes the text, rejoined with single spaces,
                // so "type NameField fast car" enters "fast car".
                Named(words[1]).GetComponent<InputField>().text = string.Join(" ", words.Skip(2));
                return;
            case "slide":
                Named(words[1]).GetComponent<Slider>().value = Num(last);
                return;
            case "toggle":
                // bool.Parse accepts only true or false, in any letter case; anything else becomes
                // an error line.
                Named(words[1]).GetComponent<Toggle>().isOn = bool.Parse(last);
                return;
            case "axis":
                // The axis name is every word between the verb and the value, so "axis Mouse X
                // 0.5" sets the axis "Mouse X" to 0.5.
                Input.SetAxis(string.Join(" ", words.Skip(1).Take(words.Length - 2)), Num(last));
                return;
            case "tilt":
                // Tilt sets only the sideways component; the y and z of the acceleration are set
                // to 0.
                Input.acceleration = new Vector3(Num(last), 0, 0);
                return;
            case "touch":
            case "drag":
            case "release":
                // words[1] is the object name, and words[2] and words[3] are the screen x and y.
                // The event is made with no event system.
                PointerEventData ped = new PointerEventData(null) { position = new Vector2(Num(words[2]), Num(words[3])) };
                // Every component on the object that handles the verb's event receives it, in
                // component order. "touch SteerWheel 300 400" reaches SteerWheel.OnPointerDown; an
                // object with no handler gets nothing, without error.
                foreach (Component c in Named(words[1]).GetComponents<Component>())
                {
                    if (words[0] == "touch" && c is IPointerDownHandler down)
                        down.OnPointerDown(ped);
                    if (words[0] == "drag" && c is IDragHandler drag)
                        drag.OnDrag(ped);
                    if (words[0] == "release" && c is IPointerUpHandler up)
                        up.OnPointerUp(ped);
                }
                return;
        }
        // Any other first word is a button call. The rest of the line, rejoined, is its argument,
        // or null when there is none.
        Press(words[0], words.Length > 1 ? string.Join(" ", words.Skip(1)) : null);
    }

    // A button: Target.Method [argument], the target a component's type or its object's name; Target#2 is the second.
    static void Press(string call, string argument)
    {
        // The last dot splits the target from the method. With no dot the index is -1 and
        // Substring throws, which Main prints as an error.
        int dot = call.LastIndexOf('.');
        // "HudController#2" gives the name and a 1-based index.
        string[] target = call.Substring(0, dot).Split('#');
        string method = call.Substring(dot + 1);
        if (method == "SetActive")
        {
            // A button's click list can show or hide any scene object, hidden ones too.
            Transform found = SceneManager.GetActiveScene().GetRootGameObjects().Select(r => Under(r.transform, target[0])).FirstOrDefault(t => t);
            (found ?? throw new ArgumentException("no object named " + target[0])).gameObject.SetActive(bool.Parse(argument));
            return;
        }
        // Candidates are active behaviours whose type name or object name matches and whose type
        // has a public method of that name. "#2" picks index 1 of that list; going past its end
        // gives the error.
        MonoBehaviour receiver = Object.FindObjectsOfType<MonoBehaviour>()
            .Where(b => (b.GetType().Name == target[0] || b.name == target[0]) && b.GetType().GetMethod(method) != null)
            .ElementAtOrDefault(target.Length > 1 ? int.Parse(target[1]) - 1 : 0) ?? throw new ArgumentException("nothing answers " + call);
        MethodInfo m = receiver.GetType().GetMethod(method);
        // Only the first parameter's type is used. A method with no parameters gets null, and one
        // with more than one parameter gets a single value, which Invoke rejects.
        Type type = m.GetParameters().Select(p => p.ParameterType).FirstOrDefault();
        // Unity object parameters get a new empty instance, enums are parsed by member name, and
        // other types are converted with the invariant culture. For example, argument "3" for an
        // int parameter becomes 3.
        object value = type == null ? null
            : typeof(Object).IsAssignableFrom(type) ? Activator.CreateInstance(type)
            : type.IsEnum ? Enum.Parse(type, argument)
            : Convert.ChangeType(argument, type, CultureInfo.InvariantCulture);
        // The fresh object carries the argument as its name, which is the only data it holds.
        if (value is Object placeholder)
            placeholder.name = argument;
        m.Invoke(receiver, type == null ? null : new[] { value });
    }

    /// <summary>
    /// Searches depth first: the node itself, then each child in order. The first match wins,
    /// hidden objects included, and the result is null when nothing below matches.
    /// </summary>
    static Transform Under(Transform t, string name) =>
        t.name == name ? t : Enumerable.Range(0, t.childCount).Select(i => Under(t.GetChild(i), name)).FirstOrDefault(f => f);

    // Unity's renderer would draw these; here texts, images, sliders and moving things print as words.
    static void Print(Transform t)
    {
        // An inactive object hides its whole subtree, as it would on screen.
        if (!t.gameObject.activeSelf)
            return;
        Text text = t.GetComponent<Text>();
        // Empty texts are left out, so blank labels add no lines.
        if (text && text.enabled && text.text != "")
            Console.WriteLine(t.name + ": " + text.text);
        Image image = t.GetComponent<Image>();
        // Plain white, fully filled images without a sprite are skipped; only images carrying a
        // sprite, a partial fill or a tint print.
        if (image && image.enabled && (image.sprite || image.fillAmount < 1 || !image.color.Equals(Color.white)))
            Console.WriteLine($"{t.name}: [image {(image.sprite ? image.sprite.name : "none")}, fill {image.fillAmount:0.00}, {image.color}]");
        Slider slider = t.GetComponent<Slider>();
        if (slider && slider.enabled)
            Console.WriteLine($"{t.name}: [slider {slider.value:0.00}]");
        Rigidbody body = t.GetComponent<Rigidbody>();
        Rigidbody2D body2D = t.GetComponent<Rigidbody2D>();
        // Objects with either kind of rigidbody, or with a camera, print world position, yaw in
        // degrees and velocity (zero for a camera).
        if (body || body2D || t.GetComponent<Camera>())
            Console.WriteLine($"{t.name}: [at {t.position}, heading {t.eulerAngles.y:0.0}, moving {(body ? body.velocity : body2D ? body2D.velocity : Vector3.zero)}]");
        // Children print after their parent and in order, giving a depth-first listing.
        for (int i = 0; i < t.childCount; i++)
            Print(t.GetChild(i));
    }
}
