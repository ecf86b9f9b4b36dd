/*
 * Gives each test a fresh temporary directory, deleted recursively when the test is disposed.
 */
using System;
using System.IO;

namespace Tests
{
    public abstract class TempDirTests : IDisposable
    {
        protected readonly string dir = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }
    }
}
