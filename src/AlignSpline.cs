using UnityEngine;

/// <summary>
/// Aligns a spline's ends to incoming/outgoing splines, also at edit time
/// </summary>
[ExecuteInEditMode]
public class AlignSpline : MonoBehaviour {

    public CurvySpline incommingAlign;
    public CurvySpline outgoingAlign;
    CurvySpline targetSpline;

    public float alignDistance = 5.0f;

    public bool execute = false;
    public bool executeAlways = false;

    /// <summary>
    /// Control points set per aligned end; the alignment loops divide by this minus one, so it must
    /// be at least 2.
    /// </summary>
    public const int kMinCPsPerConn = 3;

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        // execute fires one alignment and resets; executeAlways realigns every frame, also in the
        // editor.
        if (execute || executeAlways) {
            Align(alignDistance);
            execute = false;
        }
    }

    /// <summary>
    /// Edit-Time-Method - used by designers via checkbox
    /// </summary>
    /// <param name="distance"></param>
    public void Align(float distance) {
        targetSpline = transform.GetComponent<CurvySpline>();
        Align(targetSpline, incommingAlign, outgoingAlign, distance);
    }


    /// <summary>
    /// Align Curvy Spline Base Method to allow runtime execution
    /// </summary>
    /// <param name="targetSpline"></param>
    /// <param name="alignIn"></param>
    /// <param name="posIncomming"></param>
    /// <param name="rotIncomming"></param>
    /// <param name="alignOut"></param>
    /// <param name="posOutgoing"></param>
    /// <param name="rotOutgoing"></param>
    /// <param name="alignDistanceIn"></param>
    /// <param name="alignDistanceOut"></param>
    /// <param name="minCPsPerConn"></param>
    public static void Align(CurvySpline targetSpline, bool alignIn, Vector3 posIncomming, Quaternion rotIncomming, bool alignOut, Vector3 posOutgoing, Quaternion rotOutgoing, float alignDistanceIn, float alignDistanceOut, int minCPsPerConn = kMinCPsPerConn) {
        // Runtime alignment to explicit end positions and rotations; does nothing when there is no
        // target or no end to align.
        if (targetSpline == null) {
            return;
        }

        // At least one alignment must be requested
        if (!alignIn && !alignOut) {
            return;
        }

        // Count the connections to align
        int connectionCount = 0;
        if (alignIn) {
            connectionCount++;
        }
        if (alignOut) {
            connectionCount++;
        }

        // Initialize the target spline to make sure any existing positions are correctly set
        if (!targetSpline.IsInitialized) {
            targetSpline.RefreshImmediately();
        }

        // Ensure we have enough points in the target spline to align the desired connections
        int reqControlPointCount = connectionCount * minCPsPerConn;
        if (connectionCount == 1) {
            reqControlPointCount++;                                 // We only need a single extra CP for the single connection with a target
                                                                    // we don't need to add a new CP for 2 connections since we can just modify the
                                                                    // first/last CP when doing alignment
        }
        int additionalCPsRequired = reqControlPointCount - targetSpline.ControlPointCount;
        if (additionalCPsRequired > 0) {
            // Copy the first CP as they will be overwritten with the new CPs
            while (additionalCPsRequired-- > 0) {
                // New points start as copies of the first point; the alignment below overwrites
                // their positions.
                targetSpline.Add(targetSpline.GetFirstControlPoint());
            }
        }

        // Align spline to the incoming
        if (alignIn) {
            AlignToIncommingSpline(targetSpline, posIncomming, rotIncomming, minCPsPerConn, alignDistanceIn);
        }

        // Align spline to the outgoing
        if (alignOut) {
            AlignToOutgoingSpline(targetSpline, posOutgoing, rotOutgoing, minCPsPerConn, alignDistanceOut);
        }

        // Finally refresh the target
        targetSpline.RefreshImmediately();
    }

    /// <summary>
    /// Align to two incomming/outgoing Curvy Splines rather than explicit positions
    /// </summary>
    /// <param name="targetSpline"></param>
    /// <param name="incommingAlign"></param>
    /// <param name="outgoingAlign"></param>
    /// <param name="alignDistance"></param>
    /// <param name="minCPsPerConn"></param>
    public static void Align(CurvySpline targetSpline, CurvySpline incommingAlign, CurvySpline outgoingAlign, float alignDistance, int minCPsPerConn = kMinCPsPerConn) {
        if (targetSpline == null) {
            return;
        }

        if (incommingAlign == null && outgoingAlign == null) {
            return;
        }

        Vector3 posIncomming;
        Quaternion rotIncomming;
        if (incommingAlign != null) {
            if (!incommingAlign.IsInitialized) {
                incommingAlign.RefreshImmediately();
            }

            // The incoming spline ends at its last point and the outgoing one begins at its first;
            // unused ends get zero placeholders that Align ignores.
            posIncomming = incommingAlign.GetLastControlPoint().Position;
            rotIncomming = incommingAlign.GetLastControlPoint().transform.rotation;
        } else {
            posIncomming = Vector3.zero;
            rotIncomming = Quaternion.identity;
        }

        Vector3 posOutgoing;
        Quaternion rotOutgoing;
        if (outgoingAlign != null) {
            if (!outgoingAlign.IsInitialized) {
                outgoingAlign.RefreshImmediately();
            }

            posOutgoing = outgoingAlign.GetFirstControlPoint().Position;
            rotOutgoing = outgoingAlign.GetFirstControlPoint().transform.rotation;
        } else {
            posOutgoing = Vector3.zero;
            rotOutgoing = Quaternion.identity;
        }

        Align(targetSpline, (incommingAlign != null), posIncomming, rotIncomming, (outgoingAlign != null), posOutgoing, rotOutgoing, alignDistance, alignDistance, minCPsPerConn);
    }

    public static void AlignToIncommingSpline(CurvySpline target, Vector3 posIn, Quaternion rotIn, int alignCPs, float alignDistance) {
        // Set up control points to align to the incoming curvy spline
        Vector3 curvyForwardIn = rotIn * Vector3.forward;
        curvyForwardIn.Normalize();

        for (int i = 0; i < alignCPs; ++i) {
            // Points spread along the forward direction with quadratic spacing. Example: 3 points
            // over 5 units sit at 0, 1.25 and 5. Only the first point takes the connecting
            // rotation.
            float deetIn = (float)i / (float)(alignCPs - 1);
            float distToConnectIn = alignDistance * deetIn * deetIn;
            target.ControlPoints[i].transform.position = posIn + new Vector3(curvyForwardIn.x * distToConnectIn, curvyForwardIn.y * distToConnectIn, curvyForwardIn.z * distToConnectIn);

            if (i == 0) {
                target.ControlPoints[i].transform.rotation = rotIn;
            }
        }
    }

    public static void AlignToOutgoingSpline(CurvySpline target, Vector3 posOut, Quaternion rotOut, int alignCPs, float alignDistance) {
        // Set up control points to align to the outgoing curvy spline
        Vector3 curvyForwardOut = rotOut * Vector3.back;
        curvyForwardOut.Normalize();
        for (int i = 0; i < alignCPs; ++i) {
            float deetOut = (float)i / (float)(alignCPs - 1);
            float distToConnectOut = alignDistance * deetOut * deetOut;
            int offsetIndexOut = target.ControlPointCount - 1 - i;
            target.ControlPoints[offsetIndexOut].transform.position = posOut + new Vector3(curvyForwardOut.x * distToConnectOut, curvyForwardOut.y * distToConnectOut, curvyForwardOut.z * distToConnectOut);

            if (offsetIndexOut == target.ControlPointCount - 1) {
                target.ControlPoints[offsetIndexOut].transform.rotation = rotOut;
            }
        }
    }


}
