/*
 * Flickers a Light by setting a random intensity between m_IntensityMin and m_IntensityMax, then
 * scheduling the next change after a random delay between the twinkle limits.
 */
using System;
using UnityEngine;

public class M_LightController : MonoBehaviour
{
	
	public float m_IntensityMax = 1.0f ;
	public float m_IntensityMin = 0.0f ;
	public float m_TwinkleTimeMax = 1.0f ;
	public float m_TwinkleTimeMin = 0.0f ;
	
	Light m_Light ;
	
	private void Start ( )
	{
		m_Light = GetComponent<Light>() ;
		setIntensity() ;
	}
	
	private void setIntensity ()
	{
		// Cancelling pending invokes keeps a single chain of setIntensity calls running.
		CancelInvoke();
		
		m_Light.intensity = UnityEngine.Random.Range( m_IntensityMin, m_IntensityMax ) ;
		Invoke ( "setIntensity" , UnityEngine.Random.Range ( m_TwinkleTimeMin , m_TwinkleTimeMax )  ) ;
	}
}
