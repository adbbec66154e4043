/*
 * Runs an edit-mode accuracy check for FxMath. Ticking execute makes the next Update run each test
 * routine many times and log one summary line per routine. Each routine picks a random input,
 * computes a reference with float maths and the same value through FxMath, and reports its own
 * tolerance through out parameters. Update measures the absolute error, counts cycles over the
 * tolerance, and keeps the total, minimum and maximum error for LogTestResult.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class FxMathTest : MonoBehaviour
{
    /// <summary>
    /// Editor toggle; Update clears it straight away, so each tick gives exactly one run.
    /// </summary>
    public bool execute = false;

    void Start()
    {
    }

    /// <summary>
    /// Every test fills all four outputs, so a single loop can score any of them.
    /// </summary>
    public delegate void TestAction(out string testName, out float target, out float epsilon, out float result);

    public struct TestInstance
    {
        public TestAction action;
        public int cycles;
    }

    void TestFloatConversion(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "FloatConversion";
        float v = Random.Range(FxMath.MinValueFloat, FxMath.MaxValueFloat);
        target = v;
        result = FxMath.ToFloat(FxMath.ToFixed(v));
        epsilon = .0002f;
    }

    void TestFloatMinValue(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "MinValueFloat";
        // The boundary constants themselves, each run once through a ToFixed and ToFloat round
        // trip.
        float v = FxMath.MinValueFloat;
        target = v;
        result = FxMath.ToFloat(FxMath.ToFixed(v));
        epsilon = .0002f;
    }

    void TestFloatMaxValue(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "MaxValueFloat";
        float v = FxMath.MaxValueFloat;
        target = v;
        result = FxMath.ToFloat(FxMath.ToFixed(v));
        epsilon = .0002f;
    }

    void TestDiv(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "Div";
        // Both operands span the whole range, so quotients can exceed it; Update clamps the float
        // target to the range before comparing.
        float p0 = Random.Range(FxMath.MinValueFloat, FxMath.MaxValueFloat);
        float p1 = Random.Range(FxMath.MinValueFloat, FxMath.MaxValueFloat);
        target = p0 / p1;
        result = FxMath.ToFloat(FxMath.Div(FxMath.ToFixed(p0), FxMath.ToFixed(p1)));
        epsilon = .2f;
    }

    void TestMul(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "Mul";
        // maxMul is √524287, about 724, so the product of two such factors stays inside the
        // representable range.
        float maxMul = Mathf.Sqrt((float)(FxMath.MaxValueFx >> FxMath.SHIFT));
        float p0 = Random.Range(-maxMul, maxMul);
        float p1 = Random.Range(-maxMul, maxMul);
        target = p0 * p1;
        result = FxMath.ToFloat(FxMath.Mul(FxMath.ToFixed(p0), FxMath.ToFixed(p1)));
        epsilon = .2f;
    }

    void TestSqrt(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "Sqrt";
        // Random.Range(0, float) takes the float overload, so only non-negative inputs reach Sqrt,
        // which throws on negatives.
        float pos = Random.Range(0, FxMath.MaxValueFloat);
        {
            target = Mathf.Sqrt(pos);
            result = FxMath.ToFloat(FxMath.Sqrt(FxMath.ToFixed(pos)));
            epsilon = .02f;
        }
    }

    void TestSin(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "Sin";
        // Angles span three turns each way, so both of Sin's normalisation paths, negative and
        // over PI_2, are exercised.
        float r = Random.Range(-Mathf.PI * 3f, Mathf.PI * 3f);
        target = Mathf.Sin(r);
        result = FxMath.ToFloat(FxMath.Sin(FxMath.ToFixed(r)));
        epsilon = .15f;
    }

    void TestCos(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "Cos";
        float r = Random.Range(-Mathf.PI * 3f, Mathf.PI * 3f);
        target = Mathf.Cos(r);
        result = FxMath.ToFloat(FxMath.Cos(FxMath.ToFixed(r)));
        epsilon = .15f;
    }

    void TestAsin(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "Asin";
        float r = Random.Range(-1f, 1f);
        target = Mathf.Asin(r);
        result = FxMath.ToFloat(FxMath.Asin(FxMath.ToFixed(r)));

        epsilon = .1f;
    }

    void TestAtan(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "Atan";
        // Inputs stay within ±1, so only Atan's direct branch is tested, not the reciprocal one.
        float r = Random.Range(-1f, 1f);
        target = Mathf.Atan(r);
        result = FxMath.ToFloat(FxMath.Atan(FxMath.ToFixed(r)));
        epsilon = .1f;
    }

    void TestAtan2(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "Atan2";
        float c = Random.Range(FxMath.MinValueFloat, FxMath.MaxValueFloat);
        float o = Random.Range(FxMath.MinValueFloat, FxMath.MaxValueFloat);
        // Both functions take y first and x second, so they receive the same pair.
        target = Mathf.Atan2(o, c);
        result = FxMath.ToFloat(FxMath.Atan2(FxMath.ToFixed(o), FxMath.ToFixed(c)));
        epsilon = .1f;
    }

    void Update()
    {
        if (execute)
        {
            execute = false;

            List<TestInstance> tests = new List<TestInstance>();
            tests.Add(new TestInstance { action = TestFloatConversion, cycles = 1000 });
            tests.Add(new TestInstance { action = TestFloatMinValue, cycles = 1 });
            tests.Add(new TestInstance { action = TestFloatMaxValue, cycles = 1 });

            tests.Add(new TestInstance { action = TestMul, cycles = 1000 });
            tests.Add(new TestInstance { action = TestDiv, cycles = 1000 });

            tests.Add(new TestInstance { action = TestSqrt, cycles = 1000 });


            tests.Add(new TestInstance { action = TestSin, cycles = 1000 });
            tests.Add(new TestInstance { action = TestCos, cycles = 1000 });

            tests.Add(new TestInstance { action = TestAsin, cycles = 1000 });
            tests.Add(new TestInstance { action = TestAtan, cycles = 1000 });
            tests.Add(new TestInstance { action = TestAtan2, cycles = 1000 });

            for (int i = 0; i < tests.Count; i++)
            {
                int n = 0;
                int failCount = 0;
                float totalError = 0;
                float minError = float.MaxValue;
                float maxError = float.MinValue;
                string testNameSuccess = "none";
                // The post-increment runs the body exactly cycles times.
                while (n++ < tests[i].cycles)
                {
                    string testName;
                    float target, epsilon, result;
                    tests[i].action(out testName, out target, out epsilon, out result);
                    // Clamping fits the target to what fixed point can hold, so out-of-range
                    // references such as large quotients are measured against the limit.
                    target = Mathf.Clamp(target, FxMath.MinValueFloat, FxMath.MaxValueFloat);
                    float error = Mathf.Abs(result - target);
                    if (error > epsilon)
                    {
                        failCount++;
                    }

                    totalError += error;
                    minError = Mathf.Min(minError, error);
                    maxError = Mathf.Max(maxError, error);
                    // Keeps the last name reported; it stays none if a test has zero cycles.
                    testNameSuccess = testName;
                }

                LogTestResult(testNameSuccess, failCount, tests[i].cycles, totalError, minError, maxError);
            }
        }
    }

    void LogTestFail(string testName, int testCycles, int testCount, float error
    )
    {
        Debug.Log("Test '" + testName + "' " + testCount + "/" + testCycles + " failed by: " + error);
    }

    void LogTestResult(string testName, int failCount, int testCycles, float totalError, float minError, float maxError
    )
    {
        // Passed means no cycle exceeded epsilon; the average divides totalError by the cycle
        // count.
        Debug.Log((failCount == 0 ? "Passed" : "FAILED")
                  + " Test '" + testName + "'"
                  + "  Failure rate: " + failCount + "/" + testCycles + " average error: " + totalError / testCycles
                  + " minError: " + minError + " maxError: " + maxError + " errorRange: " + (maxError - minError)
                  + " total error: " + totalError
        );
    }
}
