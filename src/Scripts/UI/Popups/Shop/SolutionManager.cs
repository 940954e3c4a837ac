/*
 * A level's solution display. DrawSolutionCheck shows the first `steps` step objects, or turns on
 * only the medal solution.
 */
using UnityEngine;
using System.Collections.Generic;

public class SolutionManager : MonoBehaviour
{
	public static SolutionManager Instance { get; private set; }
	
	//The level's solution steps in order, and its medal solution
	public List<GameObject> solutionSteps;
	public GameObject medalSolution;
	
	void Awake()
	{
		Instance = this;
	}
	
	public int GetCurrentLevelsNumberOfSteps()
	{
		return solutionSteps.Count;
	}
	
	public void DrawSolutionCheck(int steps, bool medal)
	{
		if(medal)
		{
			medalSolution.SetActive(true);
			// The medal branch returns without touching the step objects, leaving them as they
			// were.
			return;
		}
		
		for(int i=0; i<solutionSteps.Count; ++i)
		{
			// For example, steps 2 of 4 shows indices 0 and 1 and hides 2 and 3. Zero hides them
			// all.
			solutionSteps[i].SetActive(i < steps);
		}
	}
}
