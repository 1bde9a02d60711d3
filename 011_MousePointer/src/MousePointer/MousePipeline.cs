/*
 * Combines several overlays into one: Draw hands the same frame, origin and pointer info to each
 * added stage in insertion order, so later stages paint over earlier ones. The pipeline disposes
 * and clears all of its stages when disposed, and a stage added after disposal is ignored without
 * being disposed.
 */
using Common;
using AudioVideoCore;
using System;
using System.Collections.Generic;
using System.Drawing;


namespace MousePointer;

public sealed class MousePipeline : SafeDisposable, IMouseOverlay
{
	readonly List<IMouseOverlay> stages = new List<IMouseOverlay>();


	public void AddStage(IMouseOverlay stage)
	{
		if (stage is null)
			throw new ArgumentNullException(nameof(stage));

		lock (this.InternalDisposeLockObject)
		{
			if (this.IsDisposed)
				return;

			this.stages.Add(stage);
		}
	}


	public void Draw(RawImage image, Point imagePosition, MousePointerInfo mousePointerInfo)
	{
		if (image is null)
			throw new ArgumentNullException(nameof(image));

		if (mousePointerInfo is null)
			throw new ArgumentNullException(nameof(mousePointerInfo));

		lock (this.InternalDisposeLockObject)
		{
			if (this.IsDisposed)
				return;

			foreach (var stage in this.stages)
				stage.Draw(image, imagePosition, mousePointerInfo);
		}
	}


	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			foreach (var stage in this.stages)
				stage.Dispose();

			this.stages.Clear();
		}
	}
}
