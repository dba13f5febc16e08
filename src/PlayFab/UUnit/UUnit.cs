using System;

// Springboard functionality for a unit test framework
//
// Features:
// - [UUnitTest] attribute used to mark a test
// - UUnitTestResult.Summary() that gathers statistics and error messages
// 
// For Unity3d use the "UnityIncrementalTestRunner" class to execute the tests

namespace PlayFab.UUnit
{
    public class UUnitSkipException : Exception { }

    [AttributeUsage(AttributeTargets.Method)]
    public class UUnitTestAttribute : Attribute { }

    public class UnityIncrementalTestRunner : UnityEngine.MonoBehaviour
    {
        private UUnitTestSuite suite = new UUnitTestSuite();
        public UnityIncrementalTestRunner()
        {
        }

        public void Start()
        {
            // Test cases are gathered once here in Start, before the first Update runs any test.
            suite.FindAndAddAllTestCases(typeof(UUnitTestCase));
        }

        public void Update()
        {
            // One test runs per frame. A true result is taken as the end of the suite, so the
            // summary is logged once and the runner's GameObject is destroyed to stop further
            // Updates.
            if (suite.RunOneTest())
            {
                // Human readable
                UUnitTestResult suiteResult = suite.GetResults();
                UnityEngine.Debug.Log(suiteResult.Summary());
                UnityEngine.Object.Destroy(this.gameObject);
            }
        }
    }
}
