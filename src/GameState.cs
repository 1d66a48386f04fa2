/*
 * Names the game phases: ready, sleeping, and before, during and after a mission.
 */
using UnityEngine;

public enum GameState
{
	Ready,
	Sleeping,
	BeforeMission,
	DuringMission,
	AfterMission
}
