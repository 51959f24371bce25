/*
 * Reads the ammo of the weapon that the same object's WeaponManager has selected and draws it in a
 * box at the lower right, with a row of every weapon name along the top. Update caches the
 * WeaponScript and the ammo numbers that OnGUI then prints. The two methods also share the color
 * field: a weapon switch fades it toward 0.3 in Update, and OnGUI brightens the selected name back
 * toward 0.9.
 */
using UnityEngine;

public enum AmmoDisplayMode{
	WeaponAmmo,
	ObjectAmmo
}

public class AmmoDisplay : MonoBehaviour {
	public static AmmoDisplay instance;

	public AmmoDisplayMode mode;
    public bool display = true;
	public GUISkin guiStyle;
	
	private int bulletsLeft;
	private float clips;
	private WeaponScript weaponscript;
	private WeaponManager weaponManager;
	private WeaponScript currentWeapon;
	private float color;
	
	void Awake(){
		instance = this;
		weaponManager  = gameObject.GetComponent<WeaponManager>();
	}
	
	void Update(){
		if(weaponManager.SelectedWeapon){
			
			weaponscript = weaponManager.SelectedWeapon.GetComponent<WeaponScript>();
			
			}
		
		if(!weaponscript){
			return;

			}
	
		if(weaponscript.GunType==WeaponScript.gunType.MACHINE_GUN){
			
		bulletsLeft=weaponscript.machineGun.bulletsLeft;
		
		clips = weaponscript.machineGun.clips;
		
			}
		
		if(weaponscript.GunType==WeaponScript.gunType.SHOTGUN){
			
		bulletsLeft=weaponscript.ShotGun.bulletsLeft;
		
		clips = weaponscript.ShotGun.clips;
			
			}
		
		if(weaponscript.GunType==WeaponScript.gunType.GRENADE_LAUNCHER){
			// Grenade launchers have a single count, so it goes into clips and bulletsLeft keeps
			// its last value.
			clips=weaponscript.grenadeLauncher.ammoCount;
			
			}
		
		
		if(currentWeapon!=weaponManager.SelectedWeapon){
				
			// Mathf.Lerp clamps its factor at 1, so with deltaTime 0.016 the factor is 0.32 and
			// alpha goes from 0.9 to 0.708; currentWeapon catches up only once alpha is below
			// 0.32.
			color = Mathf.Lerp(color,0.3f,Time.deltaTime * 20);
				
			if(color<0.32f ){
					
			currentWeapon=weaponManager.SelectedWeapon;	
				
				}
			}
		}
	
	void OnGUI(){
		
		if (!display)
			return;
												
		GUI.skin=guiStyle;
		
		GUI.color=new Color(1,1,1,0.9f);
		
		Rect rect = new Rect(Screen.width-110,Screen.height-35,100,30);
		
		if(weaponscript){
			
			if(weaponscript.GunType!=WeaponScript.gunType.KNIFE&&weaponscript.GunType!=WeaponScript.gunType.GRENADE_LAUNCHER){
		
				GUI.Box(rect, bulletsLeft+" | "+clips);
		
				}
			else if(weaponscript.GunType==WeaponScript.gunType.GRENADE_LAUNCHER){
			
				GUI.Box(rect, clips+"");
			}else
			{
				GUI.Box(rect, "∞");
				}
			}
		
		if(weaponManager){
			
			GUILayout.BeginArea(new Rect(0, 0, Screen.width,30));
			GUILayout.BeginHorizontal();
			for(int i=0;i<weaponManager.allWeapons.Count;i++){
			
				if(weaponManager.allWeapons[i]==currentWeapon && currentWeapon == weaponManager.SelectedWeapon){
					
				color = Mathf.Lerp(color,0.9f,Time.deltaTime * 20);
				
				GUI.color=new Color(1,1,1,color);
					
					}
				else{
				GUI.color=new Color(1,1,1,0.3f);
				}
				
				GUILayout.Box(weaponManager.allWeapons[i].weaponName, GUILayout.Height(30));
			}
			
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
		}
		
		
		
		
		
		}
	
	
	}
