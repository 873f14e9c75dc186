using UnityEngine;
using Xunit;

public class MotionTests : EngineScene
{
    [Fact]
    public void MoveBySpeedMovesPerFrameAndWrapsPastLengthToRestar()
    {
        var mover = Make().AddComponent<MoveBySpeed>();
        mover.startPos = new Vector3(1, 2, 0);
        mover.speed = 2;
        mover.lengthToRestar = 10;
        Step(49);
        Near(new Vector3(1 + 9.8f, 2, 0), mover.transform.localPosition);
        Step(1, 0.25f);
        Near(new Vector3(1.3f, 2, 0), mover.transform.localPosition);
    }
}
