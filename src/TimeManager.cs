/*
 * Stores cooldown deadlines in PlayerPrefs as tick counts written as strings. CheckDate returns
 * true when a key has no deadline or its deadline has passed, and then stores a new one, so a true
 * result starts the next cooldown.
 */
using UnityEngine;

public class TimeManager : MonoBehaviour
{
    public static TimeManager main;

    long newTime;
    bool checkbool;
    void Awake()
    {
        main = main == null ? this : main;
    }

    public void SetDate(string key, int hours, int min)
    {
        // Ticks are 100 ns units; hours 1 and min 30 give now plus 90 minutes.
        newTime = System.DateTime.Now.Ticks+new System.TimeSpan(hours,min,0).Ticks;
        PlayerPrefs.SetString(key, newTime.ToString());
    }

    public bool CheckDate(string key, int hours, int min)
    {
        checkbool = false;
        newTime = System.DateTime.Now.Ticks+new System.TimeSpan(hours,min,0).Ticks;
        if(PlayerPrefs.HasKey(key))
        {
            // long.Parse throws if the stored string is not a number.
            checkbool = System.DateTime.Now.Ticks >= long.Parse(PlayerPrefs.GetString(key));
        }
        else checkbool = true;

        if(checkbool)
        {
            PlayerPrefs.SetString(key, newTime.ToString());
        }
        Debug.Log(key+": "+new System.TimeSpan(long.Parse(PlayerPrefs.GetString(key) )- System.DateTime.Now.Ticks).ToString());
        return checkbool;
    }
}
