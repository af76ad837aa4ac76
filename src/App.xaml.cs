/*
 * Keeps a second copy from starting: the static constructor creates a semaphore named after the
 * assembly and exits with code -1 if one with that name already existed.
 */
using System.Threading;

namespace FlipController
{
    public partial class App : System.Windows.Application
    {
        private static readonly Semaphore singleInstanceWatcher_;
        private static readonly bool createdNew_;

        static App()
        {
            try
            {
                singleInstanceWatcher_ = new Semaphore(0, 1, System.Reflection.Assembly.GetExecutingAssembly().GetName().Name, out createdNew_);
                if (!createdNew_)
                {
                    System.Environment.Exit(-1);
                }
            }
            catch
            {

            }
        }
    }
}
