/*
 * Declares an empty WishList class with no members.
 */
using UnityEngine;

public class WishList
{

}
