/*
 * Declares Template, an empty class with no members.
 */
using UnityEngine;

namespace AlleTro.Analytics
{
    public class Template 
    {
    }
}
