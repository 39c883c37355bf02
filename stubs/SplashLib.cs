// Stand-in for SplashLib, the splash-screen library of the original program (not available here).
using System;

namespace SplashLib
{
    public class SplashWindow
    {
    }
}
