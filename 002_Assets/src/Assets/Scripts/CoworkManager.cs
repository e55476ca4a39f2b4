/*
 * Keeps one shared manager that stores a cowork time window, built in Awake from fixed fields, and
 * the current activity id. Starting shows the roof's cowork display only while IsCoworkOpen allows
 * it; stopping always hides it.
 */
using UnityEngine;
using System;

public class CoworkManager : MonoBehaviour
{
    public int CoworkId;
    public DateTime CoworkEndTime;
    public DateTime CoworkStartTime;
	private readonly int startYear = 2012;
    private readonly int startMonth = 11;
    private readonly int startDate = 15;
    private readonly int endYear = 2012;
    private readonly int endMonth = 12;
    private readonly int endDate = 14;

    void Awake()
    {
        // Only the first Awake claims Instance; later copies still set their own times but aren't
        // reachable through it.
        if (Instance == null)
            Instance = this;

        CoworkStartTime = new DateTime(startYear, startMonth, startDate);
        CoworkEndTime = new DateTime(endYear, endMonth, endDate);
    }

    public void StartCoworkActivity(int coworkId = 1)
    {
        if (IsCoworkOpen())
        {
            CoworkId = coworkId;
            RoofController.Instance.DisplayCoworkActivity();
        }
    }

    /// <summary>
    /// Unlike starting, this skips the open check and overwrites the id before hiding.
    /// </summary>
    public void StopCoworkActivity(int coworkId)
    {
        CoworkId = coworkId;
        RoofController.Instance.HideCoworkActivity();
    }

    public bool IsCoworkOpen()
    {
        return false;
    }

    /// <summary>
    /// Stays null until some instance's Awake runs, so earlier callers get null.
    /// </summary>
    public static CoworkManager Instance = null;
}
