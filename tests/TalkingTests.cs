using System.Linq;
using UnityEngine;
using Xunit;

public class TalkingTests : AppTest
{
    [Fact]
    public void PortraitSpeaksPausesOnLostFramesAndRestarts()
    {
        AutoStartSalsa talk = Find<AutoStartSalsa>("Portrait1");
        AudioSource speech = Find<AudioSource>("Portrait1");
        Host.Run("see USD1");
        // Speech starts between 3.4 s and 3.6 s after the note is first seen.
        Host.Run("wait 3.4");
        Assert.False(speech.isPlaying);
        Host.Run("wait 0.2");
        Assert.True(speech.isPlaying);

        Host.Run("see");
        // Loss is tolerated for 11 frames, and speech pauses on the 12th.
        Frames(11);
        Assert.True(speech.isPlaying);
        Frames(1);
        Assert.False(speech.isPlaying);
        Host.Run("see USD1");
        // Regaining the note resumes speech on the very next frame.
        Frames(1);
        Assert.True(speech.isPlaying);

        // Within 5 s the clip has ended and the restart button shows. A tap hides it, and speech
        // starts again a frame later.
        Host.Run("wait 5");
        Assert.False(speech.isPlaying);
        Assert.True(talk.restartButton.activeSelf);
        Host.Run("tap Portrait1 RestartDemo");
        Assert.False(talk.restartButton.activeSelf);
        Frames(1);
        Assert.True(speech.isPlaying);
    }

    [Fact]
    public void InSingleBillModeANoteThatIsNotTheLastCountsAsLost()
    {
        AudioSource speech = Find<AudioSource>("Portrait1");
        Host.Run("see USD1");
        Host.Run("wait 3.6");
        // USD1 is no longer the last note seen, so Portrait1 treats it as lost and stops within
        // 0.3 s.
        Host.Run("see USD1 USD2");
        Host.Run("wait 0.3");
        Assert.False(speech.isPlaying);
    }

    [Fact]
    public void ThreeNotesSingTogetherUntilReset()
    {
        Orchestrator orchestrator = Find<Orchestrator>("Orchestrator");
        Host.Run("see USD1");
        Host.Run("wait 3.6");
        // Seeing all three notes switches every controller to the shared source. The restart
        // button shows at once, but the shared clip only starts within the next second.
        Host.Run("see USD1 USD2 USD3");
        Host.Run("wait 0.1");
        Assert.True(orchestrator.restartButton.activeSelf);
        Assert.False(orchestrator.commonEggSource.isPlaying);
        foreach (AutoStartSalsa talk in orchestrator.salsaControllers)
        {
            Assert.Same(orchestrator.commonEggSource, talk.salsa.audioSrc);
            Assert.False(talk.GetComponent<AudioSource>().isPlaying);
        }
        Host.Run("wait 1");
        Assert.True(orchestrator.commonEggSource.isPlaying);

        Host.Run("see");
        // Reset points each controller back at its own source and clip, so Portrait1 gets Speech1.
        Host.Run("tap Orchestrator ResetOrchestrator");
        Assert.False(orchestrator.restartButton.activeSelf);
        foreach (AutoStartSalsa talk in orchestrator.salsaControllers)
        {
            Assert.Same(talk.GetComponent<AudioSource>(), talk.salsa.audioSrc);
            Assert.Equal("Speech" + talk.name.Last(), talk.salsa.audioClip.name);
        }

        // With the egg disabled, three notes no longer trigger it.
        orchestrator.isEasterEggDisabled = true;
        Host.Run("see USD1 USD2 USD3");
        Host.Run("wait 0.1");
        Assert.False(orchestrator.restartButton.activeSelf);
    }

    [Fact]
    public void ContentShowsAfterItsStartDelayAndHidesOnLoss()
    {
        Renderer face = Find<RenderSwitcher>("Portrait1").target;
        Host.Run("see USD1");
        // The face shows between 0.9 s and 1.1 s after detection. Unlike speech, it hides on the
        // first lost frame.
        Host.Run("wait 0.9");
        Assert.False(face.enabled);
        Host.Run("wait 0.2");
        Assert.True(face.enabled);

        Host.Run("see");
        Frames(1);
        Assert.False(face.enabled);
    }

    [Fact]
    public void MeshFlickersOnceThenStaysHidden()
    {
        MeshFlicker.Flicker flicker = new MeshFlicker.Flicker(3, 0.5f, 0.2f);
        // With these arguments the state is off at 0 and on at 0.9 and 1.
        Assert.False(flicker.GetFlickerState(0));
        Assert.True(flicker.GetFlickerState(0.9f));
        Assert.True(flicker.GetFlickerState(1));

        Renderer sparkle = Find<Renderer>("Sparkle");
        Host.Run("see USD1");
        // The sparkle is on at 2.45 s and off by 2.65 s. After a loss and re-detection it stays
        // hidden, so it flickers only once per run.
        Host.Run("wait 2.45");
        Assert.True(sparkle.enabled);
        Host.Run("wait 0.2");
        Assert.False(sparkle.enabled);
        Host.Run("see");
        Host.Run("wait 0.1");
        Host.Run("see USD1");
        Host.Run("wait 3");
        Assert.False(sparkle.enabled);
    }

    [Fact]
    public void DemoStepsUpToTheVideoAndStartsOver()
    {
        DemoFlow demo = Find<DemoFlow>("Demo");
        Host.Run("see USD4");
        // Cumulative times: Franklin at 2.0 s, speech by 4.2 s, portal and effect by 8.8 s, video
        // by 9.2 s, repeat button between 102.0 s and 102.3 s.
        Host.Run("wait 1.9");
        Assert.False(demo.franklinObject.activeSelf);
        Host.Run("wait 0.2");
        Assert.True(demo.franklinObject.activeSelf);
        Host.Run("wait 2.1");
        Assert.True(demo.sals2d.audioSrc.isPlaying);
        Host.Run("wait 4.6");
        Assert.True(demo.portalActivator.targets[0].activeSelf);
        Assert.True(demo.effectActivator.targets[0].activeSelf);
        Assert.False(demo.playerPlane.isPlaying);
        Host.Run("wait 0.4");
        Assert.True(demo.playerPlane.isPlaying);
        Host.Run("wait 92.8");
        Assert.False(demo.repeatButton.activeSelf);
        Host.Run("wait 0.3");
        Assert.True(demo.repeatButton.activeSelf);

        Host.Run("see");
        Frames(1);
        // Loss pushes the near clip plane to 4000 so nothing renders, and re-detection restores
        // 0.3.
        Assert.Equal(4000, demo.arCamera.nearClipPlane);
        Host.Run("see USD4");
        Frames(1);
        Assert.Equal(0.3f, demo.arCamera.nearClipPlane);

        Host.Run("tap Demo RestartDemo");
        Assert.False(demo.repeatButton.activeSelf);
        // The restart replays the same timing, with speech still silent at 2 s and playing by 4.2
        // s.
        Host.Run("wait 2");
        Assert.False(demo.sals2d.audioSrc.isPlaying);
        Host.Run("wait 2.2");
        Assert.True(demo.sals2d.audioSrc.isPlaying);
    }
}
