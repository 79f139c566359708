/*
 * Builds, entirely in code, the visual cell for one list row: a serial-number badge above a
 * horizontal strip holding a product image and a column of labelled detail lines. LoadDataTemplate
 * creates a fresh set of controls on each call and returns a ViewCell. No control receives a value
 * directly; every text, visibility and color comes from a binding on a property name of the row's
 * item. Colors, fonts and converters are read from the application's resource dictionary, so those
 * keys must be defined before any row is built.
 */
using System;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelmeLin
{
    public partial class BookDetail : ContentPage
    {
        /// <summary>
        /// Loader of lstBook's row template: each order line is built in code, and gets its values
        /// only through bindings on the row's item.
        /// </summary>
        private sealed class BookItemTemplate
        {
            internal object[] parentValues;
            internal BookDetail root;

            /// <summary>
            /// Returns object rather than ViewCell so it can serve as a plain factory delegate; the
            /// cell's BindingContext, which flows down to every label and span, is what feeds the
            /// bindings. A resource key that is absent makes the dictionary indexer throw. A key
            /// whose value is not a converter turns into a null converter because of the as casts.
            /// </summary>
            internal object LoadDataTemplate()
            {
                Label SER_NO = new Label()
                {
                    TextColor = Color.White,
                    BackgroundColor = (Color)Application.Current.Resources["titleColor"],
                    FontSize = 14,

                    Margin = new Thickness(10, 10, 5, 2)
                };

                // The label text is split into a fixed caption span and a value span, so only the
                // second span carries a binding.
                SER_NO.FormattedText = new FormattedString();
                SER_NO.FormattedText.Spans.Add(new Span { Text = "     Sr. No.: ", FontFamily = (string)Application.Current.Resources["BoldFont"] });
                SER_NO.FormattedText.Spans.Add(new Span { FontFamily = (string)Application.Current.Resources["BoldFont"] });
                // Spans[1] refers to the span added second. Reordering the two Add calls would
                // bind the caption instead and leave the value span empty.
                SER_NO.FormattedText.Spans[1].SetBinding(Span.TextProperty, new Binding("SER_NO"));

                // The badge frame uses the same background as the label inside it, so the pair
                // reads as one rounded pill outlined in titleColor3.
                Frame frame = new Frame {
                    IsClippedToBounds=false,
                    HasShadow=false,
                    BackgroundColor = (Color)Application.Current.Resources["titleColor"],
                    CornerRadius = 15,
                    BorderColor= (Color)Application.Current.Resources["titleColor3"],
                    OutlineColor= (Color)Application.Current.Resources["titleColor3"],
                    Padding= 5,
                    Margin = new Thickness(10),
                    Content=SER_NO,
                };
                // The negative top and left margins pull the badge up and left toward the outer
                // frame's corner. Because framestk clips to its bounds and has zero padding, any
                // part pushed past its edge is cut off.
                StackLayout stk = new StackLayout
                {
                    Margin = new Thickness(-30,-25,0,0),
                    HorizontalOptions= LayoutOptions.StartAndExpand,
                    Children = {
                        frame
                    }
                };

                // A 75 by 75 request combined with DownsampleToViewSize decodes images at roughly
                // cell size. Cached entries are kept for 100 days, and placeholder files are shown
                // while loading and on failure.
                CachedImage image = new CachedImage()
                {
                    WidthRequest = 75,
                    HeightRequest = 75,
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    DownsampleToViewSize = true,
                    LoadingPlaceholder = "loading.png",
                    ErrorPlaceholder = "noimg.png",                    
                    BitmapOptimizations = false,
                    CacheDuration = TimeSpan.FromDays(100)
                };
                // The source comes from the item's IMAGENAME string, which the image library
                // resolves into an image source.
                image.SetBinding(CachedImage.SourceProperty, "IMAGENAME");
                // Whether the image shows depends on the value the stringNull converter returns
                // for PRDSTATUS when it is given the parameter "N1".
                image.SetBinding(IsVisibleProperty, new Binding("PRDSTATUS", converter: (Application.Current.Resources["stringNull"] as IValueConverter), converterParameter: "N1"));

                Label PRD_NAME = new Label
                {
                    FontSize = 14,
                    LineBreakMode = LineBreakMode.WordWrap,
                    FormattedText = new FormattedString {
                        Spans =
                        {
                            new Span {
                                TextColor=Color.Black,
                                FontFamily=(string)Application.Current.Resources["BoldFont"]
                            }
                        }
                    }
                };
                // This label has only one span, so index 0 is the bound value and no caption
                // appears before the name.
                PRD_NAME.FormattedText.Spans[0].SetBinding(Span.TextProperty, new Binding("PRD_NAME"));

                Label PRD_CODE = new Label
                {
                    FontSize = 14,
                    LineBreakMode = LineBreakMode.WordWrap,
                    FormattedText = new FormattedString {
                        Spans =
                        {
                            new Span {
                                Text="CODE : ",
                                FontFamily=(string)Application.Current.Resources["NormalFont"]
                            },new Span {
                                TextColor=Color.Black,
                                FontFamily=(string)Application.Current.Resources["BoldFont"]
                            }
                        }
                    }
                };
                // As with the other two-span labels, index 1 is the bold value span and index 0
                // holds the fixed caption.
                PRD_CODE.FormattedText.Spans[1].SetBinding(Span.TextProperty, new Binding("PRD_CODE"));

                Label QTY = new Label
                {
                    FontSize = 14,
                    FormattedText = new FormattedString {
                        Spans =
                        {
                            new Span {
                                Text="QTY : ",
                                FontFamily=(string)Application.Current.Resources["NormalFont"]
                            },new Span {
                                TextColor=Color.Black,
                                FontFamily=(string)Application.Current.Resources["BoldFont"]
                            }
                        }
                    }
                };
                // IsVisibleProperty here resolves through the enclosing ContentPage to
                // VisualElement.IsVisibleProperty. The visibility of the whole QTY line follows
                // stringNull's result for the QTY value, called with no parameter.
                QTY.SetBinding(IsVisibleProperty, new Binding("QTY", converter: (Application.Current.Resources["stringNull"] as IValueConverter)));
                QTY.FormattedText.Spans[1].SetBinding(Span.TextProperty, new Binding("QTY"));

                Label AMOUNT = new Label
                {
                    FontSize = 14,
                    FormattedText = new FormattedString {
                        Spans =
                        {
                            new Span {
                                Text="Amount : ",
                                FontFamily=(string)Application.Current.Resources["NormalFont"]
                            },new Span {
                                TextColor=(Color)Application.Current.Resources["titleColor"],
                                FontFamily=(string)Application.Current.Resources["BoldFont"]
                            }
                        }
                    }
                };
                // The raw AMOUNT is shown only after passing through the Amount converter with the
                // parameter "Amt". The caption span itself is not converted.
                AMOUNT.FormattedText.Spans[1].SetBinding(Span.TextProperty, new Binding("AMOUNT", converter: (Application.Current.Resources["Amount"] as IValueConverter), converterParameter: "Amt"));

                Label STATUS = new Label
                {
                    FontSize = 14,
                    FormattedText = new FormattedString {
                        Spans =
                        {
                            new Span {
                                Text="Status : ",
                                FontFamily=(string)Application.Current.Resources["NormalFont"]
                            },new Span {
                                TextColor=(Color)Application.Current.Resources["titleColor"],
                                FontFamily=(string)Application.Current.Resources["BoldFont"]
                            }
                        }
                    }
                };
                // The STATUS line is hidden or shown through the same parameterless stringNull
                // binding used for QTY and REMARKS.
                STATUS.SetBinding(IsVisibleProperty, new Binding("STATUS", converter: (Application.Current.Resources["stringNull"] as IValueConverter)));
                STATUS.FormattedText.Spans[1].SetBinding(Span.TextProperty, new Binding("STATUS"));

                Label REMARKS = new Label
                {
                    FontSize = 14,
                    FormattedText = new FormattedString {
                        Spans =
                        {
                            new Span {
                                Text="Remarks : ",
                                FontFamily=(string)Application.Current.Resources["NormalFont"]
                            },new Span {
                                FontFamily=(string)Application.Current.Resources["BoldFont"]
                            }
                        }
                    }
                };
                // Visibility and text are bound separately, so the caption "Remarks : " disappears
                // together with the value.
                REMARKS.SetBinding(IsVisibleProperty, new Binding("REMARKS", converter: (Application.Current.Resources["stringNull"] as IValueConverter)));
                REMARKS.FormattedText.Spans[1].SetBinding(Span.TextProperty, new Binding("REMARKS"));
                // The remarks text takes its color from the STATUS property rather than REMARKS,
                // via ColorConvert. A status change therefore recolors the remarks even when the
                // remarks stay the same.
                REMARKS.FormattedText.Spans[1].SetBinding(Span.TextColorProperty, new Binding("STATUS", converter: (Application.Current.Resources["ColorConvert"] as IValueConverter)));

                // Zero spacing stacks the six detail lines tightly. Hidden lines are dropped from
                // the layout, which closes the gap they would otherwise leave.
                StackLayout stkdetail = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(5, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Spacing = 0,
                    Children = {
                        PRD_NAME, PRD_CODE, QTY, AMOUNT, STATUS, REMARKS
                    }
                };

                // The image sits to the left and the details fill the rest. Both use
                // FillAndExpand, so they share the extra width.
                StackLayout st = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(0),
                    Padding = new Thickness(3),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = {
                            image,
                            stkdetail,
                        },
                    Spacing = 1
                };

                // The outer card has a transparent background and a rounded titleColor3 outline.
                // Clipping keeps its children inside the 20-unit corners.
                Frame framestk = new Frame {
                    IsClippedToBounds=true,HasShadow=false,
                    Padding=0,
                    BackgroundColor = Color.Transparent,
                    CornerRadius = 20,
                    OutlineColor = (Color)Application.Current.Resources["titleColor3"],
                    BorderColor= (Color)Application.Current.Resources["titleColor3"],
                    Margin = new Thickness(10),
                    Content= new StackLayout {
                        Children= {
                            stk,
                            st,
                        },
                        Padding=0,
                        Spacing=1,
                        Orientation= StackOrientation.Vertical,
                    },
                };
                
                // The frame becomes the cell's view, and the list sets the cell's BindingContext
                // to the row item that all the bindings above read.
                return new ViewCell { View = framestk };
            }
        }

    }

}
