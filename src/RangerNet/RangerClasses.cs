/*
 * Declares an empty RangerClasses class in the RangerNet namespace.
 */
using UnityEngine;
namespace RangerNet
{
    public class RangerClasses
    {

    }
}
