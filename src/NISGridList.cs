using UnityEngine;
using System.Collections.Generic;

/**
 * NISGridList class - Isometric Scene Grid List
 * This class lets you group ISO grids together and allow you to
 * navigate between their connection points.  ie : Hallways & doors.
 **/

public class NISGridList : MonoBehaviour {
    /*
     The generated list of grids forming the map
     */
	public List<NISGrid> grids;
	/// <summary>
	/// Free-form label for the container; nothing in this class reads it.
	/// </summary>
	public string containerLabel;
    /* the name of the grid to start off */
	public string firstGrid;
    /* determine the defualt point to appear on the grid */
	public Vector2 defaultEntrance;

    /// <summary>
    /// Empty hook that subclasses can override to prepare the grid list before use.
    /// </summary>
    public virtual void Preprocess() {

    }
}
