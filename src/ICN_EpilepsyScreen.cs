/*
 * Shows a notice that, unless clicked, waits 3 s, fades its text over 3 s, shows the main menu
 * panel, fades its own panel over 2 s and then opens MainMenu. A click goes straight to MainMenu.
 */
using UnityEngine;
using System.Collections;

public class ICN_EpilepsyScreen : GT_GenericScreen {

  public dfLabel text;

  public dfPanel mainMenu;
  public ParticleSystem particles;

  Coroutine CoroHandle;

  IEnumerator Advance() {
    yield return new WaitForSeconds(3f);

    float startTime = Time.time;
    float endTime = startTime + 3;

    while (endTime > Time.time) {
      float t = Mathf.InverseLerp(startTime, endTime, Time.time);

      text.Opacity = 1 - t;

      yield return false;
    }

    mainMenu.Show();

    startTime = Time.time;
    endTime = startTime + 2;

    while (endTime > Time.time) {
      float t = Mathf.InverseLerp(startTime, endTime, Time.time);

      panel.Opacity = 1 - t;

      yield return false;
    }

    ScreenMan.OpenScreen("MainMenu");

  }

  public void OnMouseDown(dfControl sender, dfMouseEventArgs args) {
    // Advance was started by name, which is what lets StopCoroutine by name end it.
    StopCoroutine("Advance");
    ScreenMan.OpenScreen("MainMenu");
  }

  protected override void OnShow() {
    base.OnShow();
    CoroHandle = StartCoroutine("Advance");
    panel.Opacity = 1;
    particles.Play();
    text.Opacity = 1;
  }
}
