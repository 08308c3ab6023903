/*
 * Remembers each pickup in PlayerPrefs by its world position: an already collected pickup deletes
 * itself at start, and a touch by the player marks it and raises the star or trophy count.
 */
using UnityEngine;

public class Collectable : MonoBehaviour
{
    public bool Trophy;
    
    // Start is called before the first frame update
    void Start()
    {
        // Pickups at the same position share one key.
        if (PlayerPrefs.GetInt("Collected: "+transform.position,0) == 1)
        {
			Destroy(gameObject);
		}
    }

    private void OnTriggerEnter(Collider H)
    {
        if (H.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            PlayerPrefs.SetInt("Collected: "+transform.position,1);
            if (Trophy)
                PlayerPrefs.SetInt("Trophys", PlayerPrefs.GetInt("Trophys", 0)+1);
            else
                PlayerPrefs.SetInt("Stars", PlayerPrefs.GetInt("Stars", 0)+1);
            Destroy(gameObject);
        }
    }
}
