using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    public static SceneLoader main;

    // Start is called before the first frame update
    void Start()
    {
        // Keeps the first instance as main without destroying later ones.
        main = main == null ? this : main;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Reload()
    {
        // Reloads by name, so only the active scene is reloaded.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
