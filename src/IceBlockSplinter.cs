/*
 * Built block that also carries a Rigidbody2D, so the spawner can push and spin it.
 */
using UnityEngine;

public class IceBlockSplinter : IceBlockBuilt
{
    public Rigidbody2D mRigidbody;


}
