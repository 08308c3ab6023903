/*
 * Serves as turret or bullet: a turret faces the Move object and fires a prefab every Speed
 * seconds after Delay; a bullet flies forward at Speed until Delay runs out or it collides.
 */
using UnityEngine;

public class ShootCycle : MonoBehaviour
{
    public bool isBullet;
    public GameObject Bullet;
    public float Delay;
    public float Speed;

    private bool CanShoot;
    
    // Start is called before the first frame update
    void Start()
    {
        Invoke("Shoot", Delay);
    }

    // Update is called once per frame
    void Update()
    {
        if (!isBullet)
        {
            transform.LookAt(FindObjectOfType<Move>().transform.position);
            if (CanShoot)
            {
                // Shoot sets CanShoot, so each shot schedules the next one; clearing the flag
                // keeps only one Invoke pending.
                Invoke("Shoot", Speed);
                CanShoot = false;
            }
        }

        else
        {
            GetComponent<Rigidbody>().velocity = transform.forward * Speed;
        }
    }

    void Shoot()
    {
        if (isBullet)
        {
            Destroy(gameObject);
        }
        else
        {
            CanShoot = true;
            Instantiate(Bullet,transform.position,transform.rotation);           
        }
    }

    private void OnCollisionEnter()
    {
        if (isBullet)
        {
            Destroy(gameObject);
        }
    }
}
