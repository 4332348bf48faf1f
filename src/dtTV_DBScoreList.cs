/*
 * Score list row: a male flag, doctor id, first and last name, and score.
 */
using UnityEngine;

public struct dtTV_DBScoreList
{
    public bool IsMale;
    public int IdDoctor;
    public string DoctorName;
    public string DoctorLastName;
    public int Score;
}
