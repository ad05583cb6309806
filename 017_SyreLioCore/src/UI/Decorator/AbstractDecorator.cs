/*
 * Styles WinForms controls from one static table of colors, fonts and sizes shared by every
 * decorator instance. Decorate hooks a Load handler onto user controls and forms and a Paint
 * handler onto other controls; when the event fires, the control and then its whole subtree, depth
 * first, go through DecorateTheControl, where each subclass picks out its own control type and
 * reads values through the string indexer. Unsubscribe detaches a control and blanks its slot so
 * later Decorate calls skip it. The static ApplyImmediatelly flag makes the array constructors
 * call Decorate right after storing the controls.
 */
namespace SyreLio.Core.UI.Decorator
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The abstract decorator.
    /// </summary>
    public abstract class AbstractDecorator : IDecorator
    {
        /// <summary>
        /// Gets or sets a value indicating whether to apply immediatelly.
        /// </summary>
        public static bool ApplyImmediatelly { get; set; } = false;

        /// <summary>
        /// The resources.
        /// </summary>
        private static readonly Dictionary<string, object> Resources = new Dictionary<string, object>
                                                                    {
                                                                        {
                                                                            "Button.ForeColor",
                                                                            Color.FromArgb(0, 0, 0)
                                                                            },
                                                                        {
                                                                            "Button.BackColor",
                                                                            Color.FromArgb(234, 238, 232)
                                                                            },
                                                                        {
                                                                            "Button.Font.Regular",
                                                                            new Font("Microsoft Sans Serif", 8.25F)
                                                                            },
                                                                        {
                                                                            "Button.Font.Bold",
                                                                            new Font(
                                                                                "Microsoft Sans Serif",
                                                                                8.25F,
                                                                                FontStyle.Bold,
                                                                                GraphicsUnit.Point,
                                                                                0)
                                                                            },

                                                                        {
                                                                            "Label.ForeColor",
                                                                            Color.FromArgb(0, 0, 0)
                                                                            },
                                                                        {
                                                                            "Label.BackColor",
                                                                            Color.Transparent
                                                                            },
                                                                        {
                                                                            "Label.Font.Regular",
                                                                            new Font("Microsoft Sans Serif", 8.25F)
                                                                            },
                                                                        {
                                                                            "Label.Font.Bold",
                                                                            new Font(
                                                                                "Microsoft Sans Serif",
                                                                                8.25F,
                                                                                FontStyle.Bold,
                                                                                GraphicsUnit.Point,
                                                                                0)
                                                                            },

                                                                        {
                                                                            "PictureBox.BackColor",
                                                                            Color.Transparent
                                                                            },

                                                                        {
                                                                            "GroupBox.ForeColor",
                                                                            Color.FromArgb(0, 0, 0)
                                                                            },
                                                                        {
                                                                            "GroupBox.BackColor",
                                                                            Color.FromArgb(234, 238, 232)
                                                                            },
                                                                        {
                                                                            "GroupBox.Font.Regular",
                                                                            new Font("Microsoft Sans Serif", 8.25F)
                                                                            },
                                                                        {
                                                                            "GroupBox.Font.Bold",
                                                                            new Font(
                                                                                "Microsoft Sans Serif",
                                                                                8.25F,
                                                                                FontStyle.Bold,
                                                                                GraphicsUnit.Point,
                                                                                0)
                                                                            },

                                                                        {
                                                                            "ProgressBar.ForeColor",
                                                                            Color.FromArgb(0, 0, 0)
                                                                            },
                                                                        {
                                                                            "ProgressBar.BackColor",
                                                                            Color.FromArgb(234, 238, 232)
                                                                            },
                                                                        {
                                                                            "ProgressBar.Font.Regular",
                                                                            new Font("Microsoft Sans Serif", 8.25F)
                                                                            },
                                                                        {
                                                                            "ProgressBar.Font.Bold",
                                                                            new Font(
                                                                                "Microsoft Sans Serif",
                                                                                8.25F,
                                                                                FontStyle.Bold,
                                                                                GraphicsUnit.Point,
                                                                                0)
                                                                            },

                                                                        {
                                                                            "TextBox.ForeColor",
                                                                            Color.FromArgb(0, 0, 0)
                                                                            },
                                                                        {
                                                                            "TextBox.BackColor",
                                                                            Color.FromArgb(234, 238, 232)
                                                                            },
                                                                        {
                                                                            "TextBox.Font.Regular",
                                                                            new Font("Microsoft Sans Serif", 8.25F)
                                                                            },
                                                                        {
                                                                            "TextBox.Font.Bold",
                                                                            new Font(
                                                                                "Microsoft Sans Serif",
                                                                                8.25F,
                                                                                FontStyle.Bold,
                                                                                GraphicsUnit.Point,
                                                                                0)
                                                                            },

                                                                        {
                                                                            "UserControl.ForeColor",
                                                                            Color.FromArgb(0, 0, 0)
                                                                            },
                                                                        {
                                                                            "UserControl.BackColor",
                                                                            Color.FromArgb(234, 238, 232)
                                                                            },
                                                                        {
                                                                            "UserControl.Font.Regular",
                                                                            new Font("Microsoft Sans Serif", 8.25F)
                                                                            },
                                                                        {
                                                                            "UserControl.Font.Bold",
                                                                            new Font(
                                                                                "Microsoft Sans Serif",
                                                                                8.25F,
                                                                                FontStyle.Bold,
                                                                                GraphicsUnit.Point,
                                                                                0)
                                                                            },

                                                                        {
                                                                            "GridControl.ForeColor",
                                                                            Color.FromArgb(0, 0, 0)
                                                                            },
                                                                        {
                                                                            "GridControl.BackColor",
                                                                            Color.FromArgb(250, 250, 250)
                                                                            },
                                                                        {
                                                                            "GridControl.OddColor",
                                                                            ColorTranslator.FromHtml("#f2f2f2")
                                                                            },
                                                                        {
                                                                            "GridControl.EvenColor",
                                                                            ColorTranslator.FromHtml("#ebebeb")
                                                                            },
                                                                        {
                                                                            "GridControl.Font.Regular",
                                                                            new Font("Verdana", 8F)
                                                                        },
                                                                        {
                                                                            "GridControl.Font.Bold",
                                                                            new Font(
                                                                                "Verdana",
                                                                                8F,
                                                                                FontStyle.Bold,
                                                                                GraphicsUnit.Point,
                                                                                0)
                                                                        },

                                                                        {
                                                                            "PropertyGrid.ViewForeColor",
                                                                            Color.FromArgb(0, 0, 0)
                                                                            },
                                                                        {
                                                                            "PropertyGrid.ViewBackColor",
                                                                            Color.FromArgb(234, 238, 232)
                                                                            },
                                                                        {
                                                                            "PropertyGrid.HelpForeColor",
                                                                            Color.FromArgb(0, 0, 0)
                                                                            },
                                                                        {
                                                                            "PropertyGrid.HelpBackColor",
                                                                            Color.FromArgb(234, 238, 232)
                                                                            },
                                                                        {
                                                                            "PropertyGrid.LineColor",
                                                                            Color.FromArgb(213, 218, 211)
                                                                            },
                                                                        {
                                                                            "PropertyGrid.Font.Regular",
                                                                            new Font("Microsoft Sans Serif", 8.25F)
                                                                            },
                                                                        {
                                                                            "PropertyGrid.Font.Bold",
                                                                            new Font(
                                                                                "Microsoft Sans Serif",
                                                                                8.25F,
                                                                                FontStyle.Bold,
                                                                                GraphicsUnit.Point,
                                                                                0)
                                                                            },

                                                                        {
                                                                            "Form.ForeColor",
                                                                            Color.FromArgb(0, 0, 0)
                                                                            },
                                                                        {
                                                                            "Form.BackColor",
                                                                            Color.FromArgb(185, 185, 185)
                                                                            },
                                                                        {
                                                                            "Form.Font.Regular",
                                                                            new Font("Microsoft Sans Serif", 8.25F)
                                                                            },
                                                                        {
                                                                            "Form.Font.Bold",
                                                                            new Font(
                                                                                "Microsoft Sans Serif",
                                                                                8.25F,
                                                                                FontStyle.Bold,
                                                                                GraphicsUnit.Point,
                                                                                0)
                                                                            },

                                                                        {
                                                                            "TabPage.ForeColor",
                                                                            Color.FromArgb(0, 0, 0)
                                                                            },
                                                                        {
                                                                            "TabPage.BackColor",
                                                                            Color.FromArgb(185, 185, 185)
                                                                            },
                                                                        {
                                                                            "TabPage.Font.Regular",
                                                                            new Font("Microsoft Sans Serif", 8.25F)
                                                                            },
                                                                        {
                                                                            "TabPage.Font.Bold",
                                                                            new Font(
                                                                                "Microsoft Sans Serif",
                                                                                8.25F,
                                                                                FontStyle.Bold,
                                                                                GraphicsUnit.Point,
                                                                                0)
                                                                            },

                                                                        {
                                                                            "TabControl.ForeColor",
                                                                            Color.FromArgb(0, 0, 0)
                                                                            },
                                                                        {
                                                                            "TabControl.BackColor",
                                                                            Color.FromArgb(185, 185, 185)
                                                                            },
                                                                        {
                                                                            "TabControl.Font.Regular",
                                                                            new Font("Microsoft Sans Serif", 8.25F)
                                                                            },
                                                                        {
                                                                            "TabControl.Font.Bold",
                                                                            new Font(
                                                                                "Microsoft Sans Serif",
                                                                                8.25F,
                                                                                FontStyle.Bold,
                                                                                GraphicsUnit.Point,
                                                                                0)
                                                                            },
                                                                        {
                                                                            "SplitContainer.ForeColor",
                                                                            Color.FromArgb(0, 0, 0)
                                                                            },
                                                                        {
                                                                            "SplitContainer.BackColor",
                                                                            Color.FromArgb(234, 238, 232)
                                                                            },
                                                                        {
                                                                            "SplitContainer.Font.Regular",
                                                                            new Font("Microsoft Sans Serif", 8.25F)
                                                                            },
                                                                        {
                                                                            "SplitContainer.Font.Bold",
                                                                            new Font(
                                                                                "Microsoft Sans Serif",
                                                                                8.25F,
                                                                                FontStyle.Bold,
                                                                                GraphicsUnit.Point,
                                                                                0)
                                                                            },

                                                                        { "SplitContainer.SplitterWidth", 4 }
                                                                    };

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractDecorator"/> class.
        /// </summary>
        protected AbstractDecorator()
        {
            if (ApplyImmediatelly)
            {
                throw new NullReferenceException();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractDecorator"/> class.
        /// </summary>
        /// <param name="controls">
        /// The controls.
        /// </param>
        protected AbstractDecorator(Control[] controls)
        {
            // The array is stored before the flag check so that an immediate Decorate call below
            // already sees the controls; the single-control constructor routes here with a
            // one-element array, and a null control in it stays as a null slot that Decorate
            // skips.
            this.Controls = controls;
            // ApplyImmediatelly is static, so changing it affects every decorator built
            // afterwards, not just one; with it false, the caller must call Decorate itself, or no
            // handler is attached and nothing is ever styled.
            if (ApplyImmediatelly)
            {
                // Decorate only subscribes to events, so no control changes color here; styling
                // happens later, when each control raises its Load or Paint event.
                this.Decorate();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractDecorator"/> class.
        /// </summary>
        /// <param name="control">
        /// The control.
        /// </param>
        protected AbstractDecorator(Control control)
            : this(new[] { control })
        {
        }

        /// <summary>
        /// Gets or sets the controls.
        /// </summary>
        public Control[] Controls
        {
            // Holds the array reference as passed, not a copy; Unsubscribe nulls slots in this
            // same array, and a CompositDecorator assigns one array to all of its child
            // decorators, so clearing a slot through one decorator hides that control from every
            // decorator sharing the array.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the <see cref="object"/> with the specified key.
        /// </summary>
        /// <param name="key">
        /// The key.
        /// </param>
        public object this[string key]
        {
            // Reads and writes go to the static Resources dictionary, so a value set through any
            // decorator instance is seen by every decorator of every kind from then on; for
            // example, setting this["Button.BackColor"] through a LabelDecorator still changes the
            // color ButtonDecorator applies at its next Paint or Load.
            get
            {
                // A missing key yields null instead of throwing; the subclasses unbox the result
                // to Color or int and cast it to Font, so any key they read must stay present and
                // hold the matching type, or the cast fails inside the event handler while the
                // control is being styled.
                return Resources.ContainsKey(key) ? Resources[key] : null;
            }

            // The setter has three outcomes: a null value removes the key, a non-null value
            // replaces an existing entry, and any other non-null value adds a new entry; for
            // instance, this["Label.BackColor"] = null deletes that entry, and a later read of the
            // same key returns null.
            set
            {
                // Null acts as a delete marker, so this setter never leaves a null value stored in
                // the table; asking to remove a key that is not present changes nothing.
                if (value == null)
                {
                    if (Resources.ContainsKey(key))
                    {
                        Resources.Remove(key);
                    }
                }
                else if (Resources.ContainsKey(key))
                {
                    // The setter does not check types, so writing a Font under a color key is
                    // accepted here and only fails later, when a subclass casts it during styling.
                    Resources[key] = value;
                }
                else
                {
                    // The ContainsKey test above keeps Add from throwing on a duplicate key, so
                    // Add is only reached for keys not yet in the table; new keys are kept but are
                    // read only by code that asks for them by name.
                    Resources.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Decorates the controls.
        /// </summary>
        public virtual void Decorate()
        {
            // Each call adds handlers again without looking for earlier ones, so calling Decorate
            // twice on the same controls makes every Load or Paint run the styling twice per
            // event; Controls must be non-null here, or the foreach throws.
            foreach (Control control in this.Controls)
            {
                // Null slots come from Unsubscribe, which blanks entries in place, or from a null
                // passed to a constructor; they are passed over rather than treated as an error.
                if (control == null)
                {
                    continue;
                }

                // UserControl is tested before Form, and the three subscriptions sit in separate
                // branches, so each control receives exactly one handler per call.
                var userControl = control as UserControl;
                if (userControl != null)
                {
                    // A user control is styled through Load, so its children are walked once when
                    // it first loads, not on every repaint as ordinary controls are.
                    userControl.Load += this.ControlLoad;
                }
                else
                {
                    // Forms, like user controls, use Load, which is raised before the form is
                    // first shown, so styling runs once, with the designer-created children
                    // already in place.
                    var form = control as Form;
                    if (form != null)
                    {
                        form.Load += this.ControlLoad;
                    }
                    else
                    {
                        // Any other control is restyled from its Paint event, which fires on every
                        // repaint, so its own properties and those of all its descendants are set
                        // again each time it draws; children added later are therefore styled at
                        // the next repaint.
                        control.Paint += this.ControlPaint;
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes the controls.
        /// </summary>
        /// <param name="controls">
        /// The controls.
        /// </param>
        public void Unsubscribe(Control[] controls)
        {
            // Each element goes through the single-control overload, so controls this decorator
            // does not hold are ignored one by one; controls must be non-null, or the foreach
            // throws.
            foreach (Control control in controls)
            {
                this.Unsubscribe(control);
            }
        }
        
        /// <summary>
        /// Unsubscribes the controls.
        /// </summary>
        /// <param name="control">
        /// The control.
        /// </param>
        public void Unsubscribe(Control control)
        {
            // The lambda compares references, so only the very same control instance matches; a
            // control that was never in Controls leaves both the array and its event handlers
            // untouched.
            if (Array.Exists(this.Controls, cntrl => cntrl == control))
            {
                // IndexOf finds the first match only; if the same control was placed in the array
                // twice, one call blanks only the first slot, and a second call is needed to clear
                // the other.
                var index = Array.IndexOf(this.Controls, control);
                // The slot is set to null rather than removed, so the array keeps its length and
                // the other indexes stay valid; because the array is held by reference, the
                // blanked slot is also seen by whoever passed it in and by any other decorator
                // given the same array.
                Array.Clear(this.Controls, index, 1);

                // The handler removed follows the branch order used in Decorate, so each control
                // loses exactly the event it was given there; removing a handler that is not
                // attached has no effect on a .NET event.
                var userControl = control as UserControl;
                if (userControl != null)
                {
                    userControl.Load -= this.ControlLoad;
                    // Returning early keeps a user control from also being tested as a form or
                    // losing a Paint handler it never received.
                    return;
                }

                // Form and UserControl are tested in the same order as in Decorate; for a control
                // that is neither, both casts give null and control falls through to the Paint
                // removal below.
                var form = control as Form;
                if (form != null)
                {
                    form.Load -= this.ControlLoad;
                    return;
                }

                // Only plain controls reach here, matching the Paint subscription made in
                // Decorate; if Decorate ran twice, one Paint subscription is still attached after
                // this call.
                control.Paint -= this.ControlPaint;
            }
        }

        /// <summary>
        /// The control painting event
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="PaintEventArgs"/> instance containing the event data.
        /// </param>
        private void ControlPaint(object sender, PaintEventArgs e)
        {
            // The handler may be attached to any Control subclass, so the sender is recovered with
            // an as-cast; a sender that is not a Control ends the handler without styling
            // anything.
            Control control = sender as Control;
            if (control == null)
                return;

            // The control itself is styled first and then every descendant, so a subclass sees a
            // parent before its children; DecorateTheControl is called for all of them, and each
            // subclass ignores types it does not handle.
            this.DecorateTheControl(control);
            this.DecorateControlsRecursive(control.Controls);
        }

        /// <summary>
        /// The control load event.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="EventArgs"/> instance containing the event data.
        /// </param>
        private void ControlLoad(object sender, EventArgs e)
        {
            // Runs on the Load event of a form or user control, with the same steps as
            // ControlPaint: the sender is styled first, then all nested controls.
            Control control = sender as Control;
            if (control == null)
                return;

            // Same order as ControlPaint, so a form's own colors are applied before any of its
            // children; a decorator for another type, such as TabDecorator, ignores the form
            // itself but still walks down to the tabs inside it.
            this.DecorateTheControl(control);
            this.DecorateControlsRecursive(control.Controls);
        }

        /// <summary>
        /// Decorates the control.
        /// </summary>
        /// <param name="control">
        /// The control.
        /// </param>
        protected abstract void DecorateTheControl(Control control);

        /// <summary>
        /// Decorates the controls recursivelly.
        /// </summary>
        /// <param name="controlCollection">
        /// The control collection
        /// </param>
        private void DecorateControlsRecursive(Control.ControlCollection controlCollection)
        {
            // Walks the tree depth first: for a form holding panel A, which contains group box G
            // with labels L1 and L2, followed by button B, the order is A, G, L1, L2, then B.
            foreach (Control control in controlCollection)
            {
                // Every child is offered to DecorateTheControl whatever its type; the type filter
                // lives in each subclass, so a ButtonDecorator walks the whole tree but changes
                // only buttons.
                this.DecorateTheControl(control);

                // HasChildren skips recursion into empty collections; the recursion depth equals
                // the nesting depth of the control tree.
                if (control.HasChildren)
                {
                    // The recursive call receives this child's own Controls collection, so its
                    // grandchildren are styled before the loop moves on to the next sibling.
                    this.DecorateControlsRecursive(control.Controls);
                }
            }
        }
    }
}
