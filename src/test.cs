/*
 * MonoBehaviour with an empty constructor and one method that logs a fixed message.
 */
using UnityEngine;

public class test : MonoBehaviour {


    public test()
    {
    }

    public void TestFunction()
    {
        Debug.Log("!!!");
    }
}
