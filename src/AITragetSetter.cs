/*
 * Makes an agent wander between the MatchManager's targets. It picks a random target and chooses
 * again once within triggerDist of it.
 */
using UnityEngine;

public class AITragetSetter : UnityEngine.MonoBehaviour
{
    public Transform[] targets;
    private AgentController myController;
    private Transform currentTarget;
    private MatchManager man;
    public float triggerDist = 10f;

    private void Start()
    {
        myController = transform.GetComponent<AgentController>();
        man = FindObjectOfType<MatchManager>();
        targets = man.GetTargets();
        NewTarget();
    }

    private void Update()
    {
        if ((transform.position - currentTarget.position).magnitude <= triggerDist)
        {
            NewTarget();
        }
        Debug.DrawLine(transform.position, currentTarget.position);
    }

    private void NewTarget()
    {
        // Random.Range with ints excludes the upper bound, so the index runs from 0 to Length-1.
        // An empty array would throw here.
        currentTarget = targets[Random.Range(0, targets.Length)];
        myController.SetNewTarget(currentTarget);
    }
}
