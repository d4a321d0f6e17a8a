/*
 * Holds two message queues and a flag that picks which one Active returns and which one Inactive
 * returns; Swap sets that flag anew.
 */
namespace App
{
  public class DoubleBuffer
    {
        private MessageQueue primary;
        private MessageQueue secondary;
        private bool primaryActive;

    public DoubleBuffer()
        {
            primary = new MessageQueue();
            secondary = new MessageQueue();
            // The first active queue is chosen by a table entry.
            primaryActive = EmbeddedReader.ReadInt(744) != 0;
        }

    public MessageQueue Active
        {
            get {
                if (primaryActive)
                {
                    return primary;
                }
                else
                {
                    return secondary;
                }
            }
        }

    public MessageQueue Inactive
        {
            get
            {
                if (primaryActive)
                {
                    return secondary;
                }
                else
                {
                    return primary;
                }
            }
        }

    public bool IsPrimaryActive
        {
            get
            {
                return primaryActive;
            }
        }

    public void Swap()
        {
            // Primary is always locked before secondary.
            lock (primary)
            {
                lock (secondary)
                {
                    if (primaryActive)
                    {
                        // Each current state reads its own table entry, so whether Swap really
                        // switches queues depends on those two values.
                        primaryActive = EmbeddedReader.ReadInt(736) != 0;
                    }
                    else
                    {
                        primaryActive = EmbeddedReader.ReadInt(740) != 0;
                    }
                }
            }
        }
    }
}
