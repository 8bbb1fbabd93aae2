/*
 * Animates a face that blinks and two ray objects that rotate, all found as named children.
 * Blinking alternates between the Blink and ResetBlink coroutines with random 2 to 5 s gaps, and
 * the chain continues only while isActive is set. FixedUpdate turns the rays only while active.
 * Start triggers a single blink after 0.5 s; InitAnimation and PauseAnimation switch the animation
 * on and off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CelestialBody : MonoBehaviour {
	SpriteRenderer face;
	SpriteRenderer faceBlink;
	GameObject rays1;
	GameObject rays2;
	bool isActive = false;
	public float rotationSpeed1 = -2.5f;
	public float rotationSpeed2 = 2.5f;

	// Use this for initialization
	void Start () {
		if(transform.FindChild("Face") != null) {
			face = transform.FindChild("Face").gameObject.GetComponent<SpriteRenderer>();
		}
		if(transform.FindChild("FaceBlink") != null) {
			faceBlink = transform.FindChild("FaceBlink").gameObject.GetComponent<SpriteRenderer>();
		}
		if(transform.FindChild("Rays1") != null) {
			rays1 = transform.FindChild("Rays1").gameObject;
		}
		if(transform.FindChild("Rays2") != null) {
			rays2 = transform.FindChild("Rays2").gameObject;
		}
		StartCoroutine(Blink(.5f));
	}
	
	void FixedUpdate () {
		if(!isActive) {
			return;
		}
		if(rays1 == null) {
			return;
		}

		float time = Time.fixedDeltaTime;

		float rotation = rays1.transform.localEulerAngles.z;
		// With the default speed -2.5 and a 0.02 s fixed step, z moves by -0.05 degrees per step,
		// turning rays1 opposite to rays2.
		rotation += rotationSpeed1 * time;
		if(rotation > 360.0f) {
			rotation = 0.0f + (rotation - 360.0f);
		}
		if(rotation < 0.0f) {
			rotation = 360.0f + (rotation - 360.0f);
		}
		
		// Vector3.Lerp clamps t to 1, so this sets the angles straight to the new rotation.
		rays1.transform.localEulerAngles = Vector3.Lerp(rays1.transform.localEulerAngles, new Vector3(0,0,rotation), 10.0f);
			
		if(rays2 == null) {
			return;
		}

		// rays2 repeats the step with its own speed; when rays2 is absent, rays1 still turns.
		rotation = rays2.transform.localEulerAngles.z;
		rotation += rotationSpeed2 * time;
		if(rotation > 360.0f) {
			rotation = 0.0f + (rotation - 360.0f);
		}
		if(rotation < 0.0f) {
			rotation = 360.0f + (rotation - 360.0f);
		}
		
		rays2.transform.localEulerAngles = Vector3.Lerp(rays2.transform.localEulerAngles, new Vector3(0,0,rotation), 10.0f);
	}
	
	IEnumerator Blink (float delay) {
		yield return new WaitForSeconds(delay);	
		// Shows the blink face; ResetBlink is only scheduled while active, so an inactive blink
		// leaves the blink face showing.
		face.enabled = false;
		faceBlink.enabled = true;

		if(isActive) {
			StartCoroutine(ResetBlink());
		}
	}

	IEnumerator ResetBlink () {
		yield return new WaitForSeconds(.3f);	
		face.enabled = true;
		faceBlink.enabled = false;
		
		// The gap before the next blink is drawn from 2 to 5 seconds.
		float random = UnityEngine.Random.Range(2.0f, 5.0f);
		
		if(isActive) {
			StartCoroutine(Blink(random));
		}
	}
	
	public void PauseAnimation () {
		// A pending blink step still runs once, but the chain stops because isActive is false.
		isActive = false;
		rays1.SetActive(false);
		rays2.SetActive(false);
	}
	
	public void InitAnimation () {
		isActive = true;
		rays1.SetActive(true);
		rays2.SetActive(true);
		// A blink chain still waiting is stopped, so only the new one runs.
		StopAllCoroutines();
		StartCoroutine(Blink(.5f));
	}
}
