using System;
using System.Drawing;
using TalteLin.Halfling.Animation;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Templates;
using TalteLin.Utilities.Xml;
using Xunit;

namespace TalteLin.Tests.Halfling
{
    /// <summary>
    /// A program on the template that builds only its XML reader and writer, with the readers and
    /// writers StandardApplication registers on the shared default ones.
    /// </summary>
    public class XmlOnlyApplication : StandardApplication
    {
        protected override void createProject()
        {
            createXmlReader();
            createXmlWriter();
        }
    }

    /// <summary>
    /// The tests that add readers to the shared default XML reader or move the cursor run alone,
    /// with a display of their own.
    /// </summary>
    [CollectionDefinition("Engine extras", DisableParallelization = true)]
    public class EngineExtrasCollection : ICollectionFixture<CoreDisplayFixture> { }

    [Collection("Engine extras")]
    public class AnimationTests
    {
        private static Animatrix[] everyStep()
        {
            return new Animatrix[] {
                new ScalingXAnimatrix(1000, new float[] { 1, 3 }), new ScalingYAnimatrix(1000, new float[] { 2 }),
                new ScalingZAnimatrix(1000, new float[] { 4, 5 }), new RotationXYAnimatrix(1000, new float[] { 0, 1 }),
                new RotationXZAnimatrix(1000, new float[] { 0.5f }), new RotationYZAnimatrix(1000, new float[] { 0.2f }),
                new TranslationXAnimatrix(1000, new float[] { 0, 10, 20 }), new TranslationYAnimatrix(1000, new float[] { 5 }),
                new TranslationZAnimatrix(1000, new float[] { 7 }) };
        }

        // Job 23: a list of every step kind and a picture animation go to XML and back through the
        // template's readers and writers; the sprite shows the frame of the time passed, looping;
        // the animated transform gives the list's matrix of the time passed, and the interpolator
        // blends into a new transform over the change time.
        [Fact]
        public void AnimationsReadBackAndFollowTheTimer()
        {
            XmlOnlyApplication app = new XmlOnlyApplication();
            XmlFile f = new XmlFile();
            f.Reader = app.XmlDataReader;
            f.Writer = app.XmlDataWriter;
            f.Document.LoadXml("<Anim><Bad><Skew /></Bad></Anim>");
            AnimatrixList steps = new AnimatrixList(everyStep());
            f.WriteObject("Anim/Steps", steps);
            AnimatrixList back = (AnimatrixList)f.ReadObject("Anim/Steps", typeof(AnimatrixList));
            Assert.Equal(Array.ConvertAll(steps.Animatrices, a => a.GetType()), Array.ConvertAll(back.Animatrices, a => a.GetType()));
            Assert.Equal(steps.ComputeMatrix(250), back.ComputeMatrix(250));
            Assert.Throws<XmlReadException>(() => f.ReadObject("Anim/Bad", typeof(AnimatrixList)));

            Picture[] frames = new Picture[3];
            for (int i = 0; i < 3; i++)
                frames[i].Color = Color.FromArgb(255, i * 100, 0, 0);
            frames[1].Source = new RectF(1, 2, 3, 4);
            f.WriteObject("Anim/Picture", new AnimatedPicture(frames, 100));
            AnimatedPicture pic = (AnimatedPicture)f.ReadObject("Anim/Picture", typeof(AnimatedPicture));
            ManualTimer t = new ManualTimer();
            t.Time = 1000;
            AnimatedSprite sprite = new AnimatedSprite(t, pic);
            AnimatedTransform moving = new AnimatedTransform(t, back);
            TransformInterpolator blend = new TransformInterpolator(t, Matrix.Translation(10, 0, 0));
            blend.SetTransform(Matrix.Translation(30, 0, 0), 200);
            t.Time = 1150;
            Assert.Equal(100, sprite.Color.R);
            Assert.Equal(new RectF(1, 2, 3, 4), sprite.Source);
            Assert.Equal(back.ComputeMatrix(150), moving.GetMatrix());
            Assert.Equal(25f, blend.GetMatrix().XW, 3);
            t.Time = 1350;
            Assert.Equal(0, sprite.Color.R);
            Assert.Equal(30f, blend.GetMatrix().XW);
        }

        // A step runs linearly between its values over the duration and starts again after it;
        // a list applies its steps in order (scale then move differs from move then scale).
        [Fact]
        public void StepsInterpolateOverALoopAndApplyInOrder()
        {
            Animatrix move = new TranslationXAnimatrix(1000, new float[] { 0, 10, 20 });
            Assert.Equal(new float[] { 0, 5, 15, 5 }, new float[] { move.ComputeMatrix(0).XW,
                move.ComputeMatrix(250).XW, move.ComputeMatrix(750).XW, move.ComputeMatrix(1250).XW });
            Animatrix scale = new ScalingXAnimatrix(1000, new float[] { 2 });
            Animatrix shift = new TranslationXAnimatrix(1000, new float[] { 10 });
            Vector3D one = new Vector3D(1, 0, 0);
            Assert.Equal(12f, new AnimatrixList(new Animatrix[] { scale, shift }).ComputeMatrix(0).TransformVector(one).X);
            Assert.Equal(22f, new AnimatrixList(new Animatrix[] { shift, scale }).ComputeMatrix(0).TransformVector(one).X);
            Assert.Equal(Matrix.Identity, new AnimatrixList().ComputeMatrix(500));
        }

        // A new transform set while a blend runs starts from the half-blended matrix, not from
        // either end, and a change time of zero takes effect at once.
        [Fact]
        public void InterpolatorRetargetedMidBlendStartsWhereItWas()
        {
            ManualTimer t = new ManualTimer();
            t.Time = 500;
            TransformInterpolator blend = new TransformInterpolator(t, Matrix.Translation(10, 0, 0));
            blend.SetTransform(Matrix.Translation(30, 0, 0), 200);
            t.Time = 600;
            blend.SetTransform(Matrix.Translation(0, 40, 0), 100);
            t.Time = 650;
            Matrix m = blend.GetMatrix();
            Assert.Equal(12.5f, m.XW, 3);
            Assert.Equal(20f, m.YW, 3);
            blend.SetTransform(new AnimatrixList(new Animatrix[] { new ScalingYAnimatrix(1000, new float[] { 3 }) }), 0);
            Assert.Equal(Matrix.Scaling(1, 3, 1), blend.GetMatrix());
        }
    }
}
