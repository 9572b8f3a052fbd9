*栏杆_玻璃, Glass railing infill: thin diagonal lines with a short cross stroke
45, 0,0, 0,200
45, 40,0, 0,200, 60,-340
-45, 0,0, 0,400, 20,-546
