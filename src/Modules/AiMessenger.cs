/*
 * Keeps up to nine text messages for the current game frame. The first Write in a new frame resets
 * the index, which drops the previous frame's messages. ToString joins the kept messages with
 * newlines, or returns an empty string once more than ten frames have passed since the last frame
 * written.
 */
using SeltaVel.Core.Timing;

namespace SeltaVel.Ai.Modules
{
    public class AiMessenger : IAiMessenger
    {
        public void Write(string message)
        {
            var frame = GameTimer.Instance.FrameCounter;

            if (frame != this._frame)
            {
                this._index = 0;
                this._frame = frame;
            }

            // Further writes in the same frame are dropped.
            if (this._index < 9)
            {
                this.Messages[this._index++] = message;
            }
        }

        public override string ToString()
        {
            var frame = GameTimer.Instance.FrameCounter;

            // Example: if the last write was on frame 100, frames 100 to 110 still show the
            // messages and frame 111 returns "".
            if (frame > this._frame + 10)
            {
                return "";
            }

            string message = "";

            for (int i = 0; i < this._index; i++)
            {
                if (i < this._index - 1)
                {
                    message += this.Messages[i] + "\n";
                }
                else
                {
                    message += this.Messages[i];
                }
            }

            return message;
        }

        private string[] Messages = new string[10];

        private ulong _frame = 0;

        private int _index = 0;
    }
}
