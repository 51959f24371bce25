/*
 * Drives a legacy Animation component for a sniper rifle. Clip names are set in the inspector, and
 * Awake makes every clip play once. The public methods rewind and play the fire, draw and holster
 * clips, or queue a three-part reload. Each call fetches the component again through GetComponent.
 */
using UnityEngine;

public class SniperAnimation : MonoBehaviour {
    public string Idle = "Idle";
    public string ReloadBegin = "Reload_1_3";
    public string ReloadMiddle = "Reload_2_3";
    public string ReloadEnd = "Reload_3_3";
    public string Shoot = "Fire";
    public string TakeIn = "TakeIn";
    public string TakeOut = "TakeOut";

    public float FireAnimationSpeed = 1.0f;
    public float TakeInOutSpeed = 1.0f;
    public float ReloadMiddleRepeat = 4;

    string PlayThis;

    FPScontroller motor;

    GameObject player; 

    void Awake()
    {
        GetComponent<Animation>().Play(Idle);
        GetComponent<Animation>()[Idle].wrapMode = WrapMode.Once;
        GetComponent<Animation>()[ReloadBegin].wrapMode = WrapMode.Once;
        GetComponent<Animation>()[ReloadMiddle].wrapMode = WrapMode.Once;
        GetComponent<Animation>()[ReloadEnd].wrapMode = WrapMode.Once;
        GetComponent<Animation>()[Shoot].wrapMode = WrapMode.Once;
        GetComponent<Animation>()[TakeIn].wrapMode = WrapMode.Once;
        GetComponent<Animation>()[TakeOut].wrapMode = WrapMode.Once;

    }

    public void Fire()
    {
        GetComponent<Animation>().Rewind(Shoot);
        GetComponent<Animation>()[this.Shoot].speed = this.FireAnimationSpeed;
        GetComponent<Animation>().Play(Shoot);
    }

    public void Reloading(float reloadTime)
    {
        // Reload speeds are scaled so the chain roughly fits reloadTime: with begin 1s, middle
        // 0.5s, four repeats and end 1s the total is 4s; for a 2s reload the ratio is 2, so begin
        // and end play at 1.0 and each middle at about 1.43.
        float totalAnimLen = GetComponent<Animation>()[this.ReloadBegin].clip.length + GetComponent<Animation>()[this.ReloadMiddle].clip.length * ReloadMiddleRepeat + GetComponent<Animation>()[this.ReloadEnd].clip.length;
        GetComponent<Animation>().CrossFadeQueued(this.ReloadBegin).speed = totalAnimLen / reloadTime / 2.0f;
        // The float repeat count is compared against an int counter, so 2.5 queues three middle
        // clips while the length sum uses 2.5.
        for (int i = 0; i < ReloadMiddleRepeat; i++)
        {
            GetComponent<Animation>().CrossFadeQueued(this.ReloadMiddle).speed = totalAnimLen / reloadTime / 1.4f;
        }
        GetComponent<Animation>().CrossFadeQueued(this.ReloadEnd).speed = totalAnimLen / reloadTime / 2.0f;
    }

    public void takeIn()
    {
        GetComponent<Animation>().Rewind(this.TakeIn);
        GetComponent<Animation>()[this.TakeIn].speed = this.TakeInOutSpeed;
        GetComponent<Animation>()[this.TakeIn].time = 0;
        GetComponent<Animation>().Play(this.TakeIn);
    }

    public void takeOut()
    {
        GetComponent<Animation>().Rewind(this.TakeOut);
        GetComponent<Animation>()[this.TakeOut].speed = this.TakeInOutSpeed;
        GetComponent<Animation>()[this.TakeOut].time = 0;
        GetComponent<Animation>().Play(this.TakeOut);
    }

}
